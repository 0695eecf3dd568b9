// Stand-in for the Windows Phone (Silverlight) runtime: the controls the app uses, from Silverlight,
// the phone and its toolkit. They hold what the app sets and raise its events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
        public override IEnumerable<FrameworkElement> Kids { get { return new[] { Content }.OfType<FrameworkElement>(); } }
    }

    public class Panel : FrameworkElement
    {
        public List<object> Children { get; } = new List<object>();
        public override IEnumerable<FrameworkElement> Kids { get { return Children.OfType<FrameworkElement>(); } }
    }

    public class ItemsControl : FrameworkElement
    {
        public ItemCollection Items { get; } = new ItemCollection();
        public ItemContainerGenerator ItemContainerGenerator { get { return new ItemContainerGenerator(Items); } }
        public override IEnumerable<FrameworkElement> Kids { get { return Items.OfType<FrameworkElement>(); } }
    }

    /// <summary>As on the phone, an item whose name another item already has is refused.</summary>
    public class ItemCollection : Collection<object>
    {
        protected override void InsertItem(int index, object item)
        {
            string name = (item as FrameworkElement)?.Name;
            if (name != null && this.OfType<FrameworkElement>().Any(e => e.Name == name))
                throw new ArgumentException("Value does not fall within the expected range.");
            base.InsertItem(index, item);
        }
    }

    /// <summary>Each item is its own container.</summary>
    public class ItemContainerGenerator
    {
        readonly IList items;
        internal ItemContainerGenerator(IList items) { this.items = items; }
        /// <summary>
        /// Returns the item itself. On the phone a ListBox wraps items that are not ListBoxItems,
        /// such as TextBlocks, in a ListBoxItem and returns that container.
        /// </summary>
        public object ContainerFromIndex(int index) { return items[index]; }
    }

    public class Grid : Panel { }
    public class ListBox : ItemsControl { }
    public class TextBox : FrameworkElement { public string Text { get; set; } = ""; }
    public class ProgressBar : FrameworkElement { public bool IsIndeterminate { get; set; } }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public ApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        /// <summary>Shows the page that the XAML at source names in x:Class, and loads it.</summary>
        public void Navigate(Uri source)
        {
            // Here the page is built and each Loaded is raised before Navigate returns. On the
            // phone navigation completes asynchronously.
            Type app = Application.Current.GetType();
            Content = Activator.CreateInstance(app.Assembly.GetType((string)Application.Read(app.Assembly, source.OriginalString.TrimStart('/')).Attribute(Application.X + "Class")));
            ((FrameworkElement)Content).Tree().ToList().ForEach(e => e.OnLoaded());
        }
    }

    public class PivotItemEventArgs : EventArgs { }
    public class PivotItem : ContentControl { public object Header { get; set; } }

    public class Pivot : ItemsControl
    {
        int selectedIndex;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        /// <summary>A new value raises SelectionChanged, then LoadedPivotItem.</summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                    return;
                // Both events fire here at once. On the phone LoadedPivotItem comes only after the
                // new item has loaded.
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
                LoadedPivotItem?.Invoke(this, new PivotItemEventArgs());
            }
        }

        internal override void OnLoaded()
        {
            base.OnLoaded();
            LoadedPivotItem?.Invoke(this, new PivotItemEventArgs());
        }
    }

    public class NavigatingEventArgs : EventArgs { }

    /// <summary>Fetches nothing: Navigate records the address, and the phone raises the events.</summary>
    public class WebBrowser : FrameworkElement
    {
        public Uri Source { get; private set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;

        public void Navigate(Uri uri)
        {
            Source = uri;
            Finger.Load(() => Navigating?.Invoke(this, new NavigatingEventArgs()), () => Navigated?.Invoke(this, new NavigationEventArgs()));
        }
    }

    public class AutoCompleteBox : FrameworkElement
    {
        public string Text { get; set; } = "";
        public IEnumerable ItemsSource { get; set; }

        /// <summary>What drops down: the items that start with the text.</summary>
        public IEnumerable<string> Suggestions
        {
            // This match is case-sensitive. The toolkit's default StartsWith filter ignores case.
            get { return Text == "" || ItemsSource == null ? new string[0] : ItemsSource.Cast<object>().Select(i => i.ToString()).Where(i => i.StartsWith(Text)); }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }
}
