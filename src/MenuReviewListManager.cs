/*
 * Runs the cafe review list screen. Start sets up the shared header and controller prompts, builds
 * the list and shows the first entry. Each Update acts on one input: cancel returns to the cafe
 * top scene, sort reorders the list, and vertical or horizontal repeat input moves the cursor.
 * Every change goes through UpdateInfo, which refreshes the recipe panel, comment count and 3D
 * model for the selected order and zooms the selected element. Cursor moves first unzoom the old
 * element.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuReviewListManager : MonoBehaviour
	{
		[SerializeField]
		[Scene]
		private string cafeTopScenePath = string.Empty;

		[SerializeField]
		private LocalizedTextReference textReference;

		[SerializeField]
		private MenuCommonCanvasSetter commonCanvas;

		[SerializeField]
		private Sprite iconSprite;

		[SerializeField]
		private MenuReviewList reviewList;

		[SerializeField]
		private MenuModelRender modelRenderer;

		[SerializeField]
		private CafeMenuRecipeDetail recipeDetail;

		[SerializeField]
		private GameObject orderDishHeader;

		[SerializeField]
		private Text commentCount;

		private GameObject modelObj;

		private bool isModelChanging;

		private void Start()
		{
			commonCanvas.MenuIcon.gameObject.SetActive(true);
			commonCanvas.MenuIcon.sprite = iconSprite;
			commonCanvas.MenuIcon.SetNativeSize();
			commonCanvas.MainTitle.SetTextID("CafeReview_Title");
			commonCanvas.MainTitle.gameObject.SetActive(true);
			commonCanvas.SubTitle.SetTextID("CafeReview_Parent");
			commonCanvas.SubTitle.gameObject.SetActive(true);
			// The name must match a MenuControllerKey asset held by the shared changer; otherwise
			// the prompts stay as they were.
			commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuReview");
			reviewList.InitList();
			UpdateInfo();
		}

		private void Update()
		{
			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				SceneSequencer.RemoveScene(base.gameObject.scene.path);
				SceneSequencer.AddScene(cafeTopScenePath);
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
			}
			else if (InputHelper.GetButtonDown(InputAlias.Sort))
			{
				reviewList.Sort(1, true);
				UpdateInfo();
				SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
			}
			else
			{
				// Axis state is advanced before PressedInterval is queried, and vertical wins over
				// horizontal in the same frame.
				InputHelper.Vertical.Update();
				InputHelper.Horizontal.Update();
				if (InputHelper.Vertical.PressedInterval())
				{
					// Unzoom before moving so that the previously selected element shrinks back.
					ZoomElement(isZoom: false);
					reviewList.UpdateListVertical();
					UpdateInfo();
					SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				else if (InputHelper.Horizontal.PressedInterval())
				{
					ZoomElement(isZoom: false);
					reviewList.UpdateListHorizontal();
					UpdateInfo();
					SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
			}
		}

		private void UpdateInfo()
		{
			UpdateDishInfo();
			StartCoroutine(UpdateModel());
			UpdateHeaderComment();
			ZoomElement(isZoom: true);
		}

		/// <summary>
		/// Acts on whatever element the list reports as current, and does nothing when there is
		/// none.
		/// </summary>
		private void ZoomElement(bool isZoom)
		{
			ReviewListElement currentElement = reviewList.GetCurrentElement();
			if (currentElement)
			{
				currentElement.Zoom(isZoom);
			}
		}

		private void UpdateHeaderComment()
		{
			int orderCount = reviewList.OrderCount;
			textReference.TextID = "CafeReview_Header01";
			string format = LocalizedTextRepository.Find(textReference);
			commentCount.text = string.Format(format, orderCount);
		}

		/// <summary>
		/// Hides the recipe panel and header when nothing is selected. For an AteDish result it
		/// shows the dish actually eaten, not the one ordered.
		/// </summary>
		private void UpdateDishInfo()
		{
			Order currentOrder = reviewList.GetCurrentOrder();
			bool flag = currentOrder != null;
			recipeDetail.gameObject.SetActive(flag);
			orderDishHeader.SetActive(flag);
			if (flag)
			{
				Dish dish = currentOrder.orderDish;
				if (currentOrder.result == Order.OrderResult.AteDish)
				{
					dish = currentOrder.ateDish;
				}
				recipeDetail.SetRecipeInfo(dish);
			}
		}

		/// <summary>
		/// Rebuilds the customer model for the selected order. isModelChanging makes any call that
		/// starts while another is waiting out its frame return at once.
		/// </summary>
		private IEnumerator UpdateModel()
		{
			if (isModelChanging)
			{
				yield break;
			}
			isModelChanging = true;
			Order order = reviewList.GetCurrentOrder();
			// With no selected order the existing model is left in place.
			if (order == null)
			{
				isModelChanging = false;
				yield break;
			}
			UnityEngine.Object.Destroy(modelObj);
			modelObj = null;
			GameObject currentHolder = order.customer.GetCurrentHolder();
			if (currentHolder != null)
			{
				// The Animator is set to AlwaysAnimate and the renderer hidden for one frame, so
				// the model animates while invisible. Culling then goes back to renderer-based and
				// the model is shown.
				modelObj = modelRenderer.CreateModel(currentHolder, new Vector3(0f, -0.5f, 2f), isDirectionFoward: false);
				Animator componentInChildren = modelObj.GetComponentInChildren<Animator>();
				componentInChildren.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				modelRenderer.Hide();
				yield return null;
				componentInChildren.cullingMode = AnimatorCullingMode.BasedOnRenderers;
				modelRenderer.Show();
			}
			isModelChanging = false;
		}
	}
}
