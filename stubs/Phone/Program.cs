// Stand-in phone: starts the app as the phone does, prints the screen, then reads one action a line:
// tap X, hold X, type X TEXT, swipe N, appbar, wait. End of input ends it.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using MyTaipeiBus;

class Phone
{
    static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        App app = new App();
        app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        PhoneApplicationPage page = (PhoneApplicationPage)app.RootFrame.Content;
        Print(page, "");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', 3);
            Console.WriteLine("> " + line);
            if (words[0] == "tap")
                Finger.Tap(Finger.Find(page, words[1]));
            else if (words[0] == "hold")
                Finger.Hold(Finger.Find(page, words[1]));
            else if (words[0] == "type")
                Finger.Type(Finger.Find(page, words[1]), words.Length > 2 ? words[2] : "");
            else if (words[0] == "swipe")
                Finger.Swipe((Pivot)page.FindName("PivotRoot"), int.Parse(words[1]));
            else if (words[0] == "appbar")
                Finger.Press(page.ApplicationBar);
            else if (words[0] == "wait")
                Finger.Wait();
            Print(page, "");
        }
    }

    static void Print(FrameworkElement e, string indent)
    {
        Console.WriteLine(indent + e.GetType().Name + (e.Name == null ? "" : " " + e.Name) + Shows(e)
            + (e.Visibility == Visibility.Collapsed ? " (collapsed)" : ""));
        foreach (FrameworkElement k in e.Kids)
            Print(k, indent + "  ");
        if (e is PhoneApplicationPage)
            Console.WriteLine("ApplicationBar " + (((PhoneApplicationPage)e).ApplicationBar.IsVisible ? "shown" : "hidden"));
    }

    static string Shows(FrameworkElement e)
    {
        if (e is Button) return " \"" + ((Button)e).Content + "\"";
        if (e is TextBlock) return " \"" + ((TextBlock)e).Text + "\"";
        if (e is TextBox) return " \"" + ((TextBox)e).Text + "\"";
        if (e is AutoCompleteBox) return " \"" + ((AutoCompleteBox)e).Text + "\" [" + string.Join(",", ((AutoCompleteBox)e).Suggestions) + "]";
        if (e is Pivot) return " page " + ((Pivot)e).SelectedIndex;
        if (e is PivotItem) return " \"" + ((PivotItem)e).Header + "\"";
        if (e is WebBrowser) return " " + ((WebBrowser)e).Source;
        return "";
    }
}
