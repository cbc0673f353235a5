// Stand-in for Silverlight's input events (System.Windows.Input): the gesture, manipulation, mouse
// and key event arguments the project handles. The emulator raises them for a user's actions.
using System;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs, IHandled
    {
        internal Point Position;

        public bool Handled { get; set; }

        /// <summary>Where the tap was (the emulator taps at a point relative to the tapped element).</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return Position;
        }
    }

    public class ManipulationVelocities
    {
        public Point LinearVelocity { get; internal set; }
    }

    public class ManipulationStartedEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs, IHandled
    {
        internal ManipulationCompletedEventArgs(double velocityX)
        {
            FinalVelocities = new ManipulationVelocities { LinearVelocity = new Point(velocityX, 0) };
        }

        public bool Handled { get; set; }
        public ManipulationVelocities FinalVelocities { get; private set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public enum Key { None = 0, Back = 1, Enter = 3, Unknown = 255 }

    public class KeyEventArgs : RoutedEventArgs, IHandled
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public bool Handled { get; set; }
        public Key Key { get; private set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
