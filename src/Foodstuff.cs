/*
 * Foodstuff data asset holding its category, taste, mouthfeel and icon references, plus a name
 * used for sorting that is worked out on first request and then kept.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Foodstuff")]
	public class Foodstuff : ImportableObjectBase {
		public bool unused;
		public int rank;
		[ImportableObjectReference(typeof(FoodstuffCategoryFirst))]
		public FoodstuffCategoryFirst categoryFirst;
		[ImportableObjectReference(typeof(FoodstuffCategorySecond))]
		public FoodstuffCategorySecond categorySecond;
		[ImportableObjectReference(typeof(Taste))]
		public Taste taste;
		[ImportableObjectReference(typeof(Mouthfeel))]
		public Mouthfeel mouthfeel;
		[SpritePreview(64, 64)]
		public Sprite icon;
		[SpritePreview(96, 96)]
		public Sprite thumbnail;
		public LocalizedTextPath sortTextPath;
		private LocalizedTextReference textReference = new LocalizedTextReference();
		private string sortName = string.Empty;
		public string GetSortName()
		{
			// The sort name is cached once it is non-empty, so an empty lookup result is retried
			// on the next call. Under Japanese it is read through sortTextPath using the localized
			// name's TextID. Otherwise, or when sortTextPath is null, the localized name is used.
			if (string.IsNullOrEmpty(this.sortName))
			{
				if (LocaleRepository.Language == "ja")
				{
					if (this.sortTextPath != null)
					{
						textReference.TextPath = this.sortTextPath;
						textReference.TextID = this.localizedName.TextID;
						this.sortName = LocalizedTextRepository.Find(this.textReference);
						return this.sortName;
					}
				}
				this.sortName = this.GetLocalizedName();
			}
			return this.sortName;
		}
	}
}
