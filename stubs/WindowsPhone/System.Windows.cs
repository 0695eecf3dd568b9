// Stand-in for the Windows Phone (Silverlight) runtime: System.Windows, its XAML loader, and what a
// finger does. It draws nothing; the stand-in phone in stubs/Phone prints the screen instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedEventArgs : EventArgs { }
    /// <summary>
    /// The four values are dropped. Silverlight's Thickness keeps them as Left, Top, Right and
    /// Bottom.
    /// </summary>
    public struct Thickness { public Thickness(double left, double top, double right, double bottom) { } }

    public class Application
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        public static Application Current { get; private set; }
        public Application() { Current = this; }

        internal static XElement Read(Assembly assembly, string name)
        {
            return XElement.Load(assembly.GetManifestResourceStream(name));
        }

        /// <summary>Builds the XAML embedded as "/Assembly;component/Name.xaml" onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Build(component, Read(component.GetType().Assembly, resourceLocator.OriginalString.Split(";component/")[1]), component);
        }

        static void Build(object o, XElement xaml, object component)
        {
            Type type = o.GetType();
            foreach (XAttribute a in xaml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                // x:Name sets Name; what the stand-in has no member for (x:Class, layout) is skipped.
                EventInfo e = type.GetEvent(a.Name.LocalName);
                PropertyInfo p = type.GetProperty(a.Name.LocalName);
                if (e != null)
                    e.AddEventHandler(o, Delegate.CreateDelegate(e.EventHandlerType, component, a.Value));
                else if (p != null)
                    p.SetValue(o, p.PropertyType == typeof(object) ? a.Value : TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(a.Value));
            }
            foreach (XElement c in xaml.Elements())
            {
                string[] owner = c.Name.LocalName.Split('.');
                XElement x = owner.Length > 1 ? c.Elements().Single() : c;
                string ns = x.Name.NamespaceName;
                object child = Activator.CreateInstance(typeof(Application).Assembly.GetType(
                    (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls") + "." + x.Name.LocalName));
                Build(child, x, component);
                // The child goes to Items, Children or Buttons, found by property name, and
                // otherwise to Content. The phone's XAML reader uses each type's content property
                // instead.
                PropertyInfo list = type.GetProperty("Items") ?? type.GetProperty("Children") ?? type.GetProperty("Buttons");
                if (owner.Length > 1)
                    type.GetProperty(owner[1]).SetValue(o, child);
                else if (list != null)
                    ((IList)list.GetValue(o)).Add(child);
                else
                    type.GetProperty("Content").SetValue(o, child);
            }
        }
    }

    public class FrameworkElement
    {
        public string Name { get; set; }
        public Visibility Visibility { get; set; }
        public double Width { get; set; }
        public Thickness Margin { get; set; }
        public object DataContext { get; set; }
        public event RoutedEventHandler Loaded;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal virtual void OnLoaded() { Loaded?.Invoke(this, new RoutedEventArgs()); }
        internal void OnTap() { Tap?.Invoke(this, new GestureEventArgs()); }
        internal void OnHold() { Hold?.Invoke(this, new GestureEventArgs()); }
        internal void OnManipulationDelta() { ManipulationDelta?.Invoke(this, new ManipulationDeltaEventArgs()); }
        internal void OnManipulationCompleted() { ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs()); }

        /// <summary>The elements directly inside this one.</summary>
        public virtual IEnumerable<FrameworkElement> Kids { get { return new FrameworkElement[0]; } }

        public IEnumerable<FrameworkElement> Tree()
        {
            return new[] { this }.Concat(Kids.SelectMany(k => k.Tree()));
        }

        public object FindName(string name)
        {
            return Tree().FirstOrDefault(e => e.Name == name);
        }
    }

    /// <summary>Prints the message as the phone shows it; OKCancel reads the answer, ok or cancel, from the input.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[" + (caption == "" ? "MessageBox" : caption) + "] " + messageBoxText + (button == MessageBoxButton.OK ? "" : " (ok/cancel)"));
            // Any answer but "ok", end of input included, counts as Cancel. On the phone the user
            // picks a button in a dialog.
            return button == MessageBoxButton.OK || Console.ReadLine() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    /// <summary>Stand-in only: what a finger does on the screen, for the stand-in phone and the tests.
    /// After each act the phone starts the pages that were navigated to; Wait lets them arrive.</summary>
    public static class Finger
    {
        static readonly List<Action> starting = new List<Action>(), loading = new List<Action>();

        internal static void Load(Action start, Action arrive)
        {
            starting.Add(start);
            loading.Add(arrive);
        }

        static void Run(List<Action> actions)
        {
            List<Action> now = actions.ToList();
            actions.Clear();
            now.ForEach(a => a());
        }

        static void Act(Action act)
        {
            act();
            Run(starting);
        }

        public static void Wait() { Run(loading); }

        /// <summary>The element named x, or the button or text whose text is x.</summary>
        public static FrameworkElement Find(FrameworkElement page, string x)
        {
            return page.Tree().FirstOrDefault(e => e.Name == x || ((e as Button)?.Content ?? (e as TextBlock)?.Text) as string == x);
        }

        public static void Tap(FrameworkElement e) { Act(() => { if (e is Button) ((Button)e).OnClick(); else e.OnTap(); }); }
        public static void Hold(FrameworkElement e) { Act(e.OnHold); }

        public static void Type(FrameworkElement e, string text)
        {
            if (e is TextBox) ((TextBox)e).Text = text; else ((AutoCompleteBox)e).Text = text;
        }

        public static void Swipe(Pivot pivot, int index)
        {
            Act(() => { pivot.OnManipulationDelta(); pivot.SelectedIndex = index; pivot.OnManipulationCompleted(); });
        }

        public static void Press(ApplicationBar bar) { Act(() => { if (bar.IsVisible) bar.Buttons[0].OnClick(); }); }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
    public class ManipulationDeltaEventArgs : RoutedEventArgs { }
    public class ManipulationCompletedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }
}
