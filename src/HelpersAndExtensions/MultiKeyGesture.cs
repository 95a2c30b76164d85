using System.Windows.Input;

namespace ValraTo.HelpersAndExtensions
{
    public class MultiKeyGesture : KeyGesture
    {
        private readonly Key[] keys;
        private int next = 0;

        public MultiKeyGesture(Key[] keys, ModifierKeys modifiers) : base(Key.None, modifiers)
        {
            this.keys = keys;
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var args = inputEventArgs as KeyEventArgs;
            if (args == null || !args.IsDown || args.IsRepeat)
            {
                return false;
            }
            Key key = args.Key == Key.System ? args.SystemKey : args.Key;
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin)
            {
                return false;
            }
            if (Keyboard.Modifiers != Modifiers || key != keys[next])
            {
                next = (Keyboard.Modifiers == Modifiers && key == keys[0]) ? 1 : 0;
                return false;
            }
            next++;
            if (next < keys.Length)
            {
                return false;
            }
            next = 0;
            return true;
        }
    }
}
