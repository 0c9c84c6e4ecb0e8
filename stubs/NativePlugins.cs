// Stand-in for the native plug-in's dialogs (VoxelBusters.NativePlugins): prints the dialog and keeps it open until
// the host answers with one of its buttons, then calls the completion callback with that button's text.
using System;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
    public delegate void AlertDialogCompletion(string _buttonPressed);

    public static class NPBinding
    {
        public static UI UI { get; } = new UI();
    }

    public class UI
    {
        private AlertDialogCompletion completion;

        /// <summary>The open dialog's title and buttons (host side); null when none is open.</summary>
        public string OpenTitle { get; private set; }
        public string[] OpenButtons { get; private set; }

        public void ShowAlertDialogWithMultipleButtons(string _title, string _message, string[] _buttons, AlertDialogCompletion _onCompletion)
        {
            OpenTitle = _title;
            OpenButtons = _buttons;
            completion = _onCompletion;
            Console.WriteLine($"[dialog] {_title} - {_message.Replace("\n", " ")} [{string.Join("] [", _buttons)}]");
        }

        public void ShowAlertDialogWithSingleButton(string _title, string _message, string _button, AlertDialogCompletion _onCompletion) =>
            ShowAlertDialogWithMultipleButtons(_title, _message, new[] { _button }, _onCompletion);

        internal void Reset() { OpenTitle = null; OpenButtons = null; completion = null; }

        /// <summary>The host presses a button of the open dialog; false when there is no such button.</summary>
        public bool Answer(string button)
        {
            if (OpenButtons == null || !OpenButtons.Contains(button)) return false;
            AlertDialogCompletion callback = completion;
            OpenTitle = null; OpenButtons = null; completion = null;
            callback(button);
            return true;
        }
    }
}
