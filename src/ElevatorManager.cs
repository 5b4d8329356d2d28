/*
 * Lets the player pick a destination among the elevators of one ElevatorGroup. SelectDestination
 * finds the group holding the given elevator, stores the caller's callback and builds a dialogue
 * with one button per other floor. OnEnterCallback later maps the pressed button back to an
 * elevator, or to null, and hands it to that callback. Start must run before SelectDestination
 * because it fills the group list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class ElevatorManager : MonoBehaviour
    {
    #region Define

        /// <summary>
        /// 選択時のデリゲート.
        /// </summary>
        /// <param name="elevator">The elevator.</param>
        public delegate void SelectedCallback(FieldActionElevator elevator);

    #endregion

        [SerializeField]
        private LocalizedTextReference textReference;

        private List<FieldActionElevator> registeredElevator = new List<FieldActionElevator>();

        private ElevatorGroup[] elevatorGroups;

        private ElevatorGroup selectGroup;

        private ElevatorManager.SelectedCallback selectedCallback;

        private void Start()
        {
            elevatorGroups = GetComponentsInChildren<ElevatorGroup>();            
        }


        /// <summary>
        /// 目的地選択した場合の処理.
        /// </summary>
        /// <param name="elevator">The elevator.</param>
        /// <param name="callback">The callback.</param>
        public void SelectDestination( FieldActionElevator elevator, SelectedCallback callback )
        {
            var index = 0;
            selectGroup = null;
                    
            // Every group is scanned and only the inner loop breaks, so an elevator listed in
            // several groups resolves to the last of them.
            foreach ( var group in elevatorGroups ){
                if ( group.Elevators.IsNullOrEmpty() ){
                    continue;
                }

                for ( int i = 0; i < group.Elevators.Length; i++ )
                {
                    if ( elevator == group.Elevators[i] ){
                        index = i;
                        selectGroup = group;
                        break;
                    }
                }
                
            }

            if ( selectGroup != null ){
                selectedCallback = callback;

                CreateDialog( index );                
            }
            else if ( callback != null ){
                callback.Invoke( null );
            }
        }

        /// <summary>
        /// ダイヤログ作成.
        /// </summary>
        /// <param name="index">Index.</param>
        private void CreateDialog( int index )
        {                   
            // registeredElevator runs parallel to the buttons, so it is rebuilt for each dialogue.
            registeredElevator.Clear();

            var currentFoorIndex = selectGroup.Elevators[index].FloorIndex;

            var waringText = LocalizedTextRepository.Find( textReference );
            var dialogElement = new DialogueElement();
                       
            for (int i = 0; i < selectGroup.Elevators.Length; i++ ){              

                var foorIndex = selectGroup.Elevators[i].FloorIndex;

                // Skips every elevator on the current floor, the starting one included. Example:
                // floors 1, 2 and 3 seen from floor 2 give buttons for 1 and 3, and
                // registeredElevator holds those two elevators in that order.
                if ( foorIndex == currentFoorIndex ){
                    continue;
                }

                // The localized text is a format string that receives the floor number.
                var text = string.Format( waringText, foorIndex );
                dialogElement.AddDialogueButton( text );
                dialogElement.IsPlayDecideSE = false;
                registeredElevator.Add( selectGroup.Elevators[i] );
            }

            dialogElement.SetOnEnterCallback( OnEnterCallback );
            
            // Preselects the last button; when no other floor exists this is -1.
            dialogElement.DefaultIndex = registeredElevator.Count - 1;

            SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue( dialogElement,
                                                                      DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);; 
        }

        /// <summary>
        /// Dialogコールバック.
        /// </summary>
        /// <param name="value">Value.</param>
        private void OnEnterCallback( int value )
        {
            // -1 becomes null; any other value indexes the list built in CreateDialog, in button
            // order.
            var elevator = value == -1 ? null : registeredElevator[value];

            if ( selectedCallback != null ){
                selectedCallback.Invoke( elevator );
            }
        }
    }
}
