/*
 * Runs the app's main page end to end with Finger, then checks what the page shows, what it prints
 * to the console and what it stores. The constructor deletes the favourites file from isolated
 * storage, sends console output into screen and starts the app. Start builds a new App and
 * navigates to MainPage. Calling Start again is a restart that keeps what was stored. The helpers
 * find elements by name or by visible text. Tests that need a MessageBox answer feed it in through
 * Console.SetIn.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Xunit;

namespace MyTaipeiBus.Tests
{
    /// <summary>Each test starts the app as the phone does, from an empty favourites file, and acts through the page.</summary>
    public class MainPageTests
    {
        /// <summary>
        /// Collects every console line, MessageBox texts included, so tests can look for messages
        /// with Contains.
        /// </summary>
        readonly StringWriter screen = new StringWriter();
        PhoneApplicationPage page;

        public MainPageTests()
        {
            // Deleting the file first means each test starts with no favourites, and Stored
            // returns null until something is saved.
            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                if (file.FileExists("MyFavoritBus.txt"))
                    file.DeleteFile("MyFavoritBus.txt");
            // Output is redirected before Start, so anything printed while the page loads also
            // lands in screen.
            Console.SetOut(screen);
            Start();
        }

        void Start()
        {
            App app = new App();
            // Navigate builds the page and raises Loaded for each element before it returns, so
            // page is ready as soon as it is assigned.
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            page = (PhoneApplicationPage)app.RootFrame.Content;
        }

        /// <summary>
        /// The first element in tree order whose Name matches, or whose Button content or TextBlock
        /// text matches. So "棕" finds a line button and "紅2+307" finds a listed favourite.
        /// </summary>
        FrameworkElement Find(string x) { return Finger.Find(page, x); }
        void Tap(string x) { Finger.Tap(Find(x)); }
        void Type(string x, string text) { Finger.Type(Find(x), text); }
        AutoCompleteBox Box { get { return (AutoCompleteBox)Find("autoCompleteBox1"); } }
        Pivot PivotRoot { get { return (Pivot)Find("PivotRoot"); } }
        string Combination { get { return ((TextBox)Find("textBox1")).Text; } }
        string[] Favourites { get { return ((ListBox)Find("SecondListBox")).Items.OfType<TextBlock>().Select(t => t.Text).ToArray(); } }
        /// <summary>
        /// Items 0 and 1 are the pages that swipes 0 and 1 reach. Each later item must be a
        /// PivotItem holding a WebBrowser with a Source, or this cast throws.
        /// </summary>
        string[] Tabs { get { return PivotRoot.Items.Skip(2).Select(i => ((WebBrowser)((PivotItem)i).Content).Source.ToString()).ToArray(); } }

        /// <summary>
        /// Null when no file exists, otherwise the whole text with its trailing line breaks.
        /// </summary>
        string Stored()
        {
            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!file.FileExists("MyFavoritBus.txt"))
                    return null;
                using (StreamReader reader = new StreamReader(file.OpenFile("MyFavoritBus.txt", FileMode.Open)))
                    return reader.ReadToEnd();
            }
        }

        void Save(string combination)
        {
            Type("textBox1", combination);
            Tap("button4");
        }

        [Fact]
        public void LineButtonsDropDownThatLinesRoutes()
        {
            foreach (string line in new[] { "棕", "綠", "藍", "市民", "南軟", "紅" })
            {
                Tap(line);
                Assert.Equal(line, Box.Text);
                Assert.NotEmpty(Box.Suggestions);
                Assert.All(Box.Suggestions, route => Assert.StartsWith(line, route));
            }
            // After the last tap, "紅", the count depends only on how many of the app's routes
            // start with 紅.
            Assert.Equal(19, Box.Suggestions.Count());
        }

        [Fact]
        public void AddJoinsRoutesWithPlusAndClearEmptiesTheCombination()
        {
            Type("autoCompleteBox1", "紅2");
            Tap("button1");
            Type("autoCompleteBox1", "307");
            Tap("button1");
            // Each Add appends the box text, with "+" between entries, and clears the box. The two
            // adds give "紅2+307".
            Assert.Equal("紅2+307", Combination);
            Assert.Equal("", Box.Text);
            Tap("button2");
            Assert.Equal("", Combination);
        }

        [Fact]
        public void ShowOpensATabPerRouteWithItsLivePageAndTheAppBar()
        {
            Type("textBox1", "紅2+307");
            Tap("button3");
            Assert.Equal(new[] { "http://pda.5284.com.tw/MQS/businfo2.jsp?routename=紅2", "http://pda.5284.com.tw/MQS/businfo2.jsp?routename=307" }, Tabs);
            // Showing moves to the first route tab, which is index 2.
            Assert.Equal(2, PivotRoot.SelectedIndex);
            Assert.True(page.ApplicationBar.IsVisible);
            Assert.Equal(Visibility.Visible, Find("ProgBar").Visibility);
            Finger.Wait();
            // The bar stays visible until Wait raises the browsers' Navigated events.
            Assert.Equal(Visibility.Collapsed, Find("ProgBar").Visibility);
            Type("textBox1", "307+307+紅2");
            Tap("button3");
            // "307+307+紅2" gives 3 tabs, not 5. The old tabs are replaced, and a repeated route
            // still gets its own tab.
            Assert.Equal(3, Tabs.Length);
        }

        [Fact]
        public void UnknownOrEmptyRouteShowsNotFoundAndGetsNoTab()
        {
            // This splits into "紅2", "" and "abc". The empty and the unknown name each print a
            // not-found message, the empty one with two spaces, and get no tab.
            Type("textBox1", "紅2++abc");
            Tap("button3");
            Assert.Single(Tabs);
            Assert.Contains("查無  之公車動態", screen.ToString());
            Assert.Contains("查無 abc 之公車動態", screen.ToString());
        }

        [Fact]
        public void SaveStoresTheCombinationAndListsIt()
        {
            Save("紅2+307");
            Save("912");
            // Each save appends one line ending in Environment.NewLine, in order, and empties
            // textBox1.
            Assert.Equal("紅2+307" + Environment.NewLine + "912" + Environment.NewLine, Stored());
            Assert.Equal("", Combination);
            Assert.Equal(new[] { "紅2+307", "912" }, Favourites);
        }

        [Fact]
        public void SaveRefusesMoreThanTwentyCharacters()
        {
            // This combination is 2+1+3+1+3+1+7+1+2 = 21 characters, so it is refused and nothing
            // is stored. Dropping the last "2" gives 20, which is accepted.
            Save("紅2+307+912+265經中央路+12");
            Assert.Contains("選擇的路線過多", screen.ToString());
            Assert.Null(Stored());
            Save("紅2+307+912+265經中央路+1");
            Assert.Equal(new[] { "紅2+307+912+265經中央路+1" }, Favourites);
        }

        [Fact]
        public void FavouritesAreListedAfterRestartAndTappingOneOpensItsTabs()
        {
            Save("紅2+307");
            // A new App and page, with storage left as it was, so the list is read back from the
            // file.
            Start();
            Assert.Equal(new[] { "紅2+307" }, Favourites);
            Finger.Swipe(PivotRoot, 1);
            Tap("紅2+307");
            Assert.Equal(2, Tabs.Length);
            Assert.Equal(2, PivotRoot.SelectedIndex);
        }

        [Fact]
        public void HoldingAFavouriteDeletesEveryEqualLineOnOkOnly()
        {
            Save("307");
            Save("紅2");
            Save("307");
            // Each OKCancel box reads one line: the first hold gets cancel and the second gets ok.
            Console.SetIn(new StringReader("cancel\nok\n"));
            Finger.Hold(Find("307"));
            Assert.Equal(new[] { "307", "紅2", "307" }, Favourites);
            // Split leaves a last empty string because the file ends with a line break.
            Assert.Equal(new[] { "307", "紅2", "307", "" }, Stored().Split(Environment.NewLine));
            Finger.Hold(Find("307"));
            // One ok removes both "307" lines, not only the one that was held.
            Assert.Equal(new[] { "紅2" }, Favourites);
            Assert.Equal(new[] { "紅2" }, Stored().Split(Environment.NewLine).Where(line => line != ""));
        }

        [Fact]
        public void AppBarShowsOnlyOnRouteTabsAndRebuildsThem()
        {
            Type("textBox1", "紅2+307");
            Tap("button3");
            // Kept to show that Press builds new tab items rather than keeping the old ones.
            object before = PivotRoot.Items[3];
            Finger.Swipe(PivotRoot, 3);
            Assert.True(page.ApplicationBar.IsVisible);
            Finger.Press(page.ApplicationBar);
            Assert.Equal(2, Tabs.Length);
            Assert.DoesNotContain(before, PivotRoot.Items);
            Assert.Equal(2, PivotRoot.SelectedIndex);
            Finger.Swipe(PivotRoot, 1);
            // On the favourites page, index 1, the bar is hidden.
            Assert.False(page.ApplicationBar.IsVisible);
        }

        [Fact]
        public void AutoCompleteShowsOnlyOnTheSearchPage()
        {
            Finger.Swipe(PivotRoot, 1);
            Assert.Equal(Visibility.Collapsed, Box.Visibility);
            Finger.Swipe(PivotRoot, 0);
            Assert.Equal(Visibility.Visible, Box.Visibility);
        }
    }
}
