/*
 * Holds the scene's message windows and looks one up by its GameObject name, falling back to the
 * first window in the list; it can also close them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// メッセージウィンドウを制御するクラス。
    /// </summary>
    public class MessageWindowManager : SingletonMonoBehaviour<MessageWindowManager>
    {
        /// <summary>
        /// メッセージウィンドウのリスト。
        /// </summary>
        public List<MessageWindow> messageWindowList;

        /// <summary>
        /// The first list entry; Awake reads index 0, so the list must not be empty.
        /// </summary>
        private MessageWindow defaultWindow = null;

        /// <summary>
        /// 名前でメッセージウィンドウを探すやつ。
        /// </summary>
        private Dictionary<string, MessageWindow> messageWindowDictionary = new Dictionary<string, MessageWindow>();

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            foreach (var window in messageWindowList)
            {
                // Keyed by GameObject name; a later window with the same name replaces an earlier
                // one.
                messageWindowDictionary[window.name] = window;
            }

            defaultWindow = messageWindowList[0];
        }

        /// <summary>
        /// Nameからメッセージウィンドウを探す。
        /// </summary>
        /// <param name="windowName">メッセージウィンドウの名前</param>
        /// <returns>Nameに対応するメッセージウィンドウ</returns>
        public MessageWindow Find(string windowName)
        {
            // Null, empty and unknown names all resolve to the default window.
            if (string.IsNullOrEmpty(windowName))
            {
                return defaultWindow;
            }

            MessageWindow messageWindow = null;
            if (messageWindowDictionary.TryGetValue(windowName, out messageWindow))
            {
                return messageWindow;
            }

            return defaultWindow;
        }

        /// <summary>
        /// 全てのメッセージウィンドウを閉じる
        /// </summary>
        public void CloseAll()
        {
            foreach (var messageWindow in messageWindowList)
            {
                // Each window's Close already ignores windows that are not open.
                messageWindow.Close();
            }
        }
    }
}
