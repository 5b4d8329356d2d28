/*
 * Parses a help document written with simple tags into a title and a list of pages, each holding
 * text and sprites. The constructor runs Read, which scans for tag pairs and passes each one to
 * SetTagInfo. A content tag starts a new page and is parsed recursively, text fills the newest
 * page, and img names are queued. Sprites are not loaded during parsing: the caller must call
 * LoadImage afterwards, which loads each queued image from a language-specific asset bundle and
 * attaches it to its page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	public class MenuHelpData
	{
		private static string assetBundleName = "menusprites/help/";

		private string title = string.Empty;
		public string Title { get { return title; } }

		private int index;

		[Serializable]
		public class PageInfo : System.Object
		{
			public List<Sprite> spriteList = new List<Sprite>();
			public string content = string.Empty;
		}

		private string debugTextID = string.Empty;
		private List<PageInfo> pageList;
		public List<PageInfo> PageList { get { return pageList; } }

		public static string AssetBundleName
		{
			get
			{
				string localeExtension = "";


				// Only Japanese gets its own folder; every other language uses the en folder,
				// giving menusprites/help/en.
				if (LocaleRepository.Language=="ja")
				{
					localeExtension = "ja";
				}
				else 
				{
					localeExtension = "en";
				}

				return assetBundleName + localeExtension;
			}
		}




		// コンストラクタ
		public MenuHelpData(string content, string debugTextID)
		{
			this.debugTextID = debugTextID;
			LoadInfo(content);
		}




		public int Index
		{
			get { return index; }
			set { index = value; }
		}


		private bool isWaitLoadImg = false;
		public bool IsWaitLoadImg { get { return isWaitLoadImg; } }

		private string imgContentName;
		/// <summary>
		/// Pairs each queued image name with the page that was newest when its tag was read; that
		/// page is null if no content tag came first.
		/// </summary>
		private List<KeyValuePair<PageInfo, string>> imgPendingList = new List<KeyValuePair<PageInfo, string>>();





		public void Dispose()
		{
			if (pageList != null)
			{
				pageList.Clear();
			}
		}




		public void LoadImage()
		{
			// With no image tag parsed, there is nothing to load.
			if (!isWaitLoadImg && string.IsNullOrEmpty(imgContentName)) { return; }

			foreach (var pending in imgPendingList)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0:s}/{1:s}", AssetBundleName, pending.Value.ToLower());

				var abr = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Load(sb.ToString(), true);

				// Images queued before any page existed are attached to the last page present at
				// load time.
				var tmpInfo = pending.Key ?? pageList.LastOrDefault();

				string assetPath = Utility.GetAssetBundleAssetPath(sb.ToString(), "png");
				Sprite sprite = abr.AssetBundle.LoadAsset<Sprite>(assetPath);
				tmpInfo.spriteList.Add(sprite);

				// Dispose is called on the bundle handle once its sprite has been taken, one load
				// per image.
				abr.Dispose();
				abr = null;
			}
			imgPendingList.Clear();

			isWaitLoadImg = false;
		}

		private void LoadInfo(string content)
		{
			if (pageList != null)
			{
				pageList.Clear();
			}

			Read(content);
		}

		/// <summary>
		/// Example:
		/// &lt;title&gt;Tips&lt;/title&gt;&lt;content&gt;&lt;text&gt;Hello&lt;/text&gt;&lt;img&gt;Pic01&lt;/img&gt;&lt;/content&gt;
		/// sets the title, adds one page with the text Hello and queues Pic01 for that page, which
		/// LoadImage later fetches as menusprites/help/en/pic01 outside Japanese.
		/// </summary>
		private void Read(string src)
		{
			try
			{
				int nowIndex = 0;
				string openStr = "<";
				string closeStr = @">";

				int openIndex = src.IndexOf(openStr, nowIndex);
				while (openIndex >= 0)
				{
					int gtIndex = src.IndexOf(closeStr, openIndex);
					int cStrIndex = openIndex + openStr.Length;
					string tagType = src.Substring(cStrIndex, gtIndex - cStrIndex);

					string closeType = openStr + "/" + tagType + closeStr;
					// The close tag is searched from the end of the open tag, so a nested tag with
					// the same name ends the outer one early.
					int closeTypeIndex = src.IndexOf(closeType, gtIndex);
					// A missing close tag is logged with debugTextID, and the rest of the string
					// becomes the content.
					if (closeTypeIndex < 0)
					{
						Debug.LogErrorFormat("'{0}' is not found. (in '{1}')",
							closeType,
							debugTextID);
						closeTypeIndex = src.Length;
					}

					cStrIndex = gtIndex + closeStr.Length;
					string tagContent = src.Substring(cStrIndex, closeTypeIndex - cStrIndex);

					SetTagInfo(tagType, tagContent);

					openIndex = src.IndexOf(openStr, closeTypeIndex + closeType.Length);
				}
			}
			catch (Exception e)
			{
				// Any exception while scanning, such as a '<' with no later '>', is logged and
				// stops parsing; everything read before it is kept.
				Debug.LogError(e.ToString());
			}
		}

		private bool SetTagInfo(string tagType, string content)
		{
			if (tagType == "title")
			{
				title = content;
				return true;
			}
			else if (tagType == "img")
			{
				isWaitLoadImg = true;
				imgContentName = content;
				imgPendingList.Add(new KeyValuePair<PageInfo, string>(pageList != null ? pageList.LastOrDefault() : null, content));
				return true;
			}
			else if (tagType == "content")
			{
				if (pageList == null)
				{
					pageList = new List<PageInfo>();
				}

				// The page is added before its inner text is parsed, so nested text and img tags
				// bind to it.
				pageList.Add(new PageInfo());
				Read(content);
				return true;
			}
			else if (tagType == "text")
			{
				// Text replaces the newest page's content, so a second text tag in the same page
				// overwrites the first.
				var tmpInfo = pageList.LastOrDefault();
				tmpInfo.content = content;
				return true;
			}

			// Unknown tags are skipped; Read ignores the return value.
			return false;
		}
	} // class end
} // namespace end
