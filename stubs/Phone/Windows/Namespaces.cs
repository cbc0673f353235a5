// Stand-in for parts of Silverlight the project imports: shapes (a Rectangle in a template), the
// thumb drag events, and the Resources, Documents and Browser namespaces, of which it uses nothing.
using System;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public sealed class Rectangle : Shape
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class DragStartedEventArgs : RoutedEventArgs
    {
    }

    public class DragCompletedEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}

namespace System.Windows.Documents
{
    public sealed class LineBreak
    {
    }
}

namespace System.Windows.Browser
{
    public static class HttpUtility
    {
    }
}
