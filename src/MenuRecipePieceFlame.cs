/*
 * Fills the recipe piece panel: the recipe name, a localized count of obtained pieces out of four,
 * one entry per piece icon with its obtained state, and a memo whose text changes once every piece
 * is obtained. textReference gets a new TextID before each localized lookup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuRecipePieceFlame : MonoBehaviour
    {
        [SerializeField]
        Text recipeNameText;

        [SerializeField]
        Text pieceCountText;

        [SerializeField]
        MenuRecipePiece[] pieces;

        [SerializeField]
        Sprite[] pieceIcons;

        [SerializeField]
        MenuSingleWordMemo recipeMemo;

        [SerializeField]
        LocalizedTextReference textReference;

        public void SetInfo(RecipeItemInfo info)
        {
            recipeNameText.text = info.Name;
            textReference.TextID = "MainMenuRecipe_Header09";
            var totalPieceFormat = LocalizedTextRepository.Find(textReference);
            pieceCountText.text = string.Format(totalPieceFormat,info.RecipePieceNum, 4);

            textReference.TextID = "MainMenuRecipe_Header08";
            var pieceTextFormat = LocalizedTextRepository.Find(textReference);
            // The loop runs over pieceIcons, so pieces needs at least as many entries. Labels
            // number the pieces from 1, so index 0 is shown as piece 1.
            for (int i = 0; i < pieceIcons.Length; i++)
            {
                var iconSprite = pieceIcons[i];
                var content = string.Format(pieceTextFormat, info.Name, i + 1);
                var isGet = info.RecipeCondition.FragmentUnlocked(i);
                pieces[i].SetInfo(iconSprite, content, isGet);
            }

            var allGet = info.RecipeCondition.AllFragmentUnlocked;
            // The memo switches to the second comment only when all pieces are unlocked.
            textReference.TextID = allGet ? "MainMenuRecipe_Comment02" : "MainMenuRecipe_Comment01";
            string memo = LocalizedTextRepository.Find(textReference);
            recipeMemo.SetMemoContext(memo);
        }
    }
}
