/*
 * Shows the past orders recorded for the selected dish's recipe, one at a time. Initialize builds
 * the order list and the review icons, then shows the first order. Update steps through the list
 * on horizontal input until Cancel deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;



namespace BRIMELIN
{
    public class CafeMenuReviewManager : MonoBehaviour
    {
        [SerializeField]
        private MenuCommonCanvasSetter commonCanvas;

        [SerializeField]
        private CafeMenuManager cafeMenuManager;

        [SerializeField]
        private CafeMenuList cafeMenuList;
        
        [SerializeField]
        private CafeMenuReviewIcons reviweIcons;

        [SerializeField]
        private CafeMenuPersonalEvaluation personalEvaluation;

        private List<Order> orderList;

        private int currentOrderIndex;

        public void Initialize()
        {
            gameObject.SetActive(true);
            commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuReview");
            InitOrderList();
            // Runs after InitOrderList so the icons are built from the freshly fetched orders.
            reviweIcons.InitReviews(orderList);

            UpdateReview();
        }

        void Update()
        {
            // Cancel is checked first and returns, so a horizontal press in the same frame is
            // ignored.
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                Close();
                return;
            }

            InputHelper.Horizontal.Update();
            if (InputHelper.Horizontal.PressedInterval())
            {
                float inputX = InputHelper.Horizontal.Current;
                int num = orderList.Count;
                if (num == 0)
                {
                    return;
                }
                
                currentOrderIndex = (inputX >= 0f) ? ++currentOrderIndex : --currentOrderIndex;
                // Adding num before the modulo wraps both ends: with 3 orders, left from 0 gives
                // (-1+3)%3 = 2, and right from 2 gives (3+3)%3 = 0.
                currentOrderIndex = (currentOrderIndex + num) % num;

                UpdateReview();
            }
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }

        private void UpdateReview()
        {
            var dish = cafeMenuList.GetSelectedDish();
            // With no dish selected, the personal rating is hidden and the cursor is left where it
            // was.
            if (dish == null)
            {
                personalEvaluation.gameObject.SetActive(false);
                return;
            }

            if (orderList == null || orderList.Count == 0)
            {
                personalEvaluation.gameObject.SetActive(false);
                return;
            }

            var order = orderList[currentOrderIndex];
            personalEvaluation.SetEvaluation(order);

            var characterHolder = order.customer.characterHolder;
            reviweIcons.UpdateCursor(currentOrderIndex);
        }

        /// <summary>
        /// メニューに対応するリストを作成
        /// </summary>
        private void InitOrderList()
        {
            // On the first call orderList is still null, so the ?. skips the clear.
            orderList?.Clear();

            Dish dish = cafeMenuList.GetSelectedDish();
            Recipe recipe = dish.Recipe;

            orderList = SingletonMonoBehaviour<OrderHistory>.Instance.FindOrdersFromRecipe(recipe);
            
            // 最新の記録を 0 にセット
            currentOrderIndex = 0;
        }
    }
}
