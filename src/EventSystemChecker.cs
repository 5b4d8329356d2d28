/*
 * Makes sure the scene has an EventSystem: on Awake it creates one with a standalone input module
 * using the configured submit and cancel buttons if none is found.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace BRIMELIN
{
    public class EventSystemChecker : MonoBehaviour
    {
        [SerializeField]
        string submitButton = "Submit";
        [SerializeField]
        string cancelButton = "Cancel";


        void Awake()
        {
            var eventSystem = Utility.FindComponent<EventSystem>();
            if (eventSystem == null)
            {
                var obj = new GameObject("EventSystem");
                obj.AddComponent<EventSystem>();
                var input = obj.AddComponent<StandaloneInputModule>();
                input.forceModuleActive = true;
                input.submitButton = submitButton;
                input.cancelButton = cancelButton;
            }

            // The checker destroys its own object whether or not it created anything, so it acts
            // once.
            Destroy(this.gameObject);
        }
    }
}
