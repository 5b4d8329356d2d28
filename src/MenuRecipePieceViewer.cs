/*
 * Shows or hides the piece images under a parent object, and turns each image on or off from a
 * matching array of flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuRecipePieceViewer : MonoBehaviour
    {
        [SerializeField] private GameObject parent;
        [SerializeField] private Image[] pieces;

        public void SetActive(bool isActive)
        {
            parent.SetActive(isActive);
        }

        public void SetInfo(bool[] pieceArray)
        {
            // Only the first pieceArray.Length images are touched, so pieces must hold at least
            // that many; any further images keep their current state.
            for (int i = 0; i < pieceArray.Length; ++i)
            {
                pieces[i].enabled = pieceArray[i];
            }
        }
    }
}
