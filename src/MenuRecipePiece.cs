/*
 * One recipe piece entry. It sets the name text and icon, and uses isGet to pick the obtained or
 * not-obtained frame and to show or hide the obtained marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuRecipePiece : MonoBehaviour
    {
        [SerializeField]
        Image icon;

        [SerializeField]
        Image flame;

        [SerializeField]
        Sprite getSprite;

        [SerializeField]
        Sprite notGetSprite;

        [SerializeField]
        Text nameText;

        [SerializeField]
        GameObject getIconObj;

        public void SetInfo(Sprite iconSprite, string content, bool isGet)
        {
            nameText.text = content;
            icon.sprite = iconSprite;

            flame.sprite = isGet ? getSprite : notGetSprite;
            getIconObj.SetActive(isGet);
        }
    }
}
