/*
 * Builds a pivot page for looking up bus routes. A fixed route list feeds an autocomplete box, and
 * picked routes are joined with '+' in a text box. Each known route then becomes a new pivot tab
 * holding a web browser that shows that route's status page. The first two pivot items are fixed:
 * route tabs are appended after them and removed by cleanPivotItems before each rebuild. Saved
 * selections are kept one per line in an isolated-storage text file, which refreshMyFavorit turns
 * into entries that can be tapped to open their tabs or held to delete them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.IO;
using System.IO.IsolatedStorage;

namespace MyTaipeiBus
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Filled anew on each page load.
        /// </summary>
        public List<string> tList = new List<string>();
        /// <summary>
        /// Last non-empty selection passed to generateBusPivotItems, stored before any route in it
        /// is checked, so the app bar refresh can rebuild the same tabs later.
        /// </summary>
        public string strCurrentBusList="";

        // 建構函式
        public MainPage()
        {
            InitializeComponent();
            
            // 將 ListBox 的 DataContext 設定為範例資料
            DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            
        }

        // 為項目集合載入資料
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example on returning to the page, so the view
            // model is loaded only the first time.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            // Comma-separated route names; the split result is both the autocomplete source and
            // the list generateBusPivotItems checks against, so a route is usable only if its text
            // here matches exactly, including suffixes.
            string strBuslist = "紅2,紅3,紅5,紅7,紅7區,紅9,紅10,紅12,紅15,紅19,紅25,紅29,紅30,紅31,紅32,紅33,紅34,紅35,紅50," +
                "藍2,藍5,藍7,藍10,藍12,藍20區,藍25,藍26,藍27,藍28,藍29,藍36,藍50," +
                "棕1,棕2,棕3,棕5,棕6,棕7,棕9,棕10,棕11,棕11副,棕12,棕13,棕15,棕15區,棕16,棕18,棕19,棕20,"+
                "綠1,綠2左,綠2右,綠11,0東,0南," +
                "1,2,3,5,9,12,14,15,18,20,21,21直,22,22區,26,28,32,32區,33,37,38,38區,39,39夜,41,42,46,49,51,52,53,62,63,68,68副,72,74," +
                "108,109,111,201,202,202區,203,204,205,206,207,208,208直,208區,211,212,212區,212直,212夜,214,214直," +
                "215,216區,216副,218,218直,218區,220,220直,220夜,221,222,223,224,225,225區,226,227,227區,230,231,232,232快,232副,234,235,236,236區,236夜," +
                "237,240,240直,241,242,243,245,246,247,247區,248,249,250,251,251區,252,253,254,255,255區,256,257,260,260區,261,262,262區," +
                "263,265經中央路,265經明德路,265區,265夜,266,266區,267,268,270,270區,274,276,277,278,278區,279,280,280直,281,282,282副,284,284直," +
                "285,286,286副,287,287夜,287區,288,288區,290,290副,292,292副,294,295,297,298,298區,299,299區," +
                "302,303,303區,304承德路,304重慶北,306,306區,307,308,310,311,505,508,508區,513,518,520,521,527,529,530,531,535,536,537,539,542," +
                "550,551,552,553,601,602,604,605,605快,605副,605新台五,606,611,612,612區,615,616,617,618,620,620區,621,622,624,629," +
                "630,631,632,635,635副,636,637,638,639,640,641,642,643,644,645,645副,646,646區,647,648,650,651,652,656,657,658,659," +
                "660,662,663,665,666,667,668,669,670,671,672,672區,673,675,676,677,678,679,680,681,685,701,702,704,705,706,711," +
                "902,902區,903,905,905副,906,906副,907,909,912,915,"+
                "市民小巴1,市民小巴2,市民小巴3,市民小巴5,市民小巴6,市民小巴7,市民小巴8,市民小巴9,市民小巴10,市民小巴11,市民小巴12,"+
                "景美-榮總(快),"+
                "貓空右線,貓空左線(動物園),貓空左線(指南宮),"+
                "南軟專車(天母),南軟專車(北投),南軟專車(昆陽),南軟專車(中和),南軟專車(雙和),"+
                "懷恩專車S31(捷運公館站),懷恩專車S31(科技大樓),126無障礙公車"
                ;

            string[] strBus = strBuslist.Split(',');
            // Cleared first so a repeated Loaded event does not add every route a second time.
            tList.Clear();
            foreach (string buscode in strBus)
            {
                tList.Add(buscode);
            }
            autoCompleteBox1.ItemsSource = tList;
        }
        /// <summary>
        /// Each of these prefix buttons puts a route-family prefix into the autocomplete box as a
        /// starting text, to narrow its suggestions.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "紅";
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "棕";
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "綠";
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "藍";
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Joins with '+', the separator generateBusPivotItems splits on; with "紅2" already
            // present, adding "307" gives "紅2+307". An empty box still appends, leaving "紅2+",
            // whose empty last segment is later reported as not found.
            if (!textBox1.Text.Equals(""))
                textBox1.Text = textBox1.Text + "+" + autoCompleteBox1.Text;
            else
                textBox1.Text = autoCompleteBox1.Text;
            autoCompleteBox1.Text = "";
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            textBox1.Text = "";
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Taps on saved entries arrive here with the TextBlock as sender (wired in
            // refreshMyFavorit), so its text is used; any other sender means the button, which
            // uses the text box. The check compares exact types, so a subclass of TextBlock would
            // take the text-box path.
            if (sender.GetType().Equals(typeof(System.Windows.Controls.TextBlock)))
            {
                TextBlock x = (TextBlock)sender;
                generateBusPivotItems(x.Text);
            }
            else
                generateBusPivotItems(textBox1.Text);
        }

        private void generateBusPivotItems(string strBus)
        {
            try
            {
                // An empty selection does nothing and leaves the existing tabs and
                // strCurrentBusList unchanged.
                if (!strBus.Equals(""))
                {
                    strCurrentBusList = strBus;
                    // Old route tabs are removed before new ones are added; without this, each
                    // request would stack more tabs after the previous ones.
                    cleanPivotItems();
                    string[] strSplitBus = strBus.Split('+');
                    for (int i = 0; i < strSplitBus.Length; i++)
                    {
                        // Segments not in tList get a message instead of a tab, so "紅2+999" opens
                        // one tab and reports the other segment.
                        if (tList.Contains(strSplitBus[i]))
                        {
                            PivotItem newItem = new PivotItem();
                            WebBrowser newWebBrowser = new WebBrowser();
                            newWebBrowser.Navigate(new Uri("http://pda.5284.com.tw/MQS/businfo2.jsp?routename=" + strSplitBus[i], UriKind.Absolute));
                            // Names must be unique among pivot items, so the position is part of
                            // the name and a route entered twice gets two tabs.
                            newItem.Name = "BUS" + i + "_" + strSplitBus[i];
                            newItem.Header = strSplitBus[i];
                            newItem.Content = newWebBrowser;
                            newWebBrowser.Navigating += new EventHandler<NavigatingEventArgs>(webBrowser_Navigating);
                            newWebBrowser.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(webBrowser_Navigated);
                            PivotRoot.Items.Add(newItem);
                        }
                        else
                        {
                            MessageBox.Show("查無 " + strSplitBus[i] + " 之公車動態");
                        }
                    }
                    // Index 2 is the first route tab, so after a rebuild that added at least one
                    // route the pivot jumps to it.
                    if (PivotRoot.Items.Count >= 3)
                        PivotRoot.SelectedIndex = 2;
                }
            }
            catch (Exception e)
            {
                // Any failure while building tabs is shown as the full exception text, and tabs
                // added before the failure stay.
                MessageBox.Show(e.ToString());
            }
        }

        private void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // One progress bar is shared by every route tab, so it shows the state of whichever
            // browser raised its event last.
            ProgBar.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void webBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            ProgBar.Visibility = System.Windows.Visibility.Visible;
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            ProgBar.Visibility = System.Windows.Visibility.Visible;
        }

        private void cleanPivotItems()
        {
            int itemCount = PivotRoot.Items.Count;
            // Removes from the end (count - 2) times, keeping the first two items; with 5 items
            // three are removed, and with 2 or fewer the loop does not run.
            for (int i = 2; i < itemCount; i++)
            {
                PivotRoot.Items.RemoveAt(PivotRoot.Items.Count - 1);
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            
            // The limit counts characters of the joined text, not routes; "紅2+307" is 6
            // characters.
            if (textBox1.Text.Length > 20)
            {
                MessageBox.Show("選擇的路線過多，會影響效能，請重新選擇。Too many selections would affect performance, pleae select again.");
                return;
            }
            try
            {
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Append mode adds the selection as a new line and creates the file if it is
                    // absent.
                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream("MyFavoritBus.txt", FileMode.Append, file))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.WriteLine(textBox1.Text);
                        }
                    }
                }
                textBox1.Text = "";
                // The list is rebuilt right away so the new entry appears.
                refreshMyFavorit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void refreshMyFavorit()
        {
            try
            {
                // The list is rebuilt from scratch: a refresh button comes first, then one entry
                // per saved line.
                SecondListBox.Items.Clear();
                System.Windows.Controls.Button newButton = new System.Windows.Controls.Button();
                newButton.Content = "更新";
                newButton.Width = 460;
                newButton.Click += new RoutedEventHandler(Button_Click_4);
                SecondListBox.Items.Add(newButton);

                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Open mode throws if nothing has been saved yet; the catch below then leaves
                    // only the refresh button in the list.
                    IsolatedStorageFileStream stream = file.OpenFile("MyFavoritBus.txt", FileMode.Open);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string fileContent;
                        while ((fileContent = reader.ReadLine()) != null)
                        {
                            // Empty lines are skipped. These include those left behind when a
                            // deletion rewrites the file with WriteLine.
                            if (fileContent.Length > 0)
                            {
                                TextBlock newTextBlock = new TextBlock();
                                newTextBlock.Text = fileContent;
                                newTextBlock.FontSize = 28;
                                newTextBlock.Margin = new System.Windows.Thickness(20, 20, 0, 0);
                                newTextBlock.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(button3_Click);
                                newTextBlock.Hold += new EventHandler<System.Windows.Input.GestureEventArgs>(newTextBlock_Hold);
                                SecondListBox.Items.Add(newTextBlock);
                            }

                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void newTextBlock_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // A long press asks for confirmation showing the entry's text, and only OK goes on to
            // delete it.
            if (MessageBox.Show(((TextBlock)sender).Text+"?", "刪除", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                string strTemp = "";
                try
                {
                    using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream("MyFavoritBus.txt", FileMode.Open, file))
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string fileContent = reader.ReadToEnd();
                                // Lines are split on Environment.NewLine, the line ending
                                // StreamWriter.WriteLine writes.
                                string[] lines = fileContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                // Drops every line equal to the held entry's text, so duplicate
                                // saved selections are all removed at once.
                                strTemp = string.Join(Environment.NewLine, lines.Where(line => line != ((TextBlock)sender).Text).ToArray());
                            }
                        }
                    }

                    using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // Create mode truncates the file, so the rewritten text fully replaces the
                        // old contents.
                        using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream("MyFavoritBus.txt", FileMode.Create, file))
                        {
                            using (StreamWriter writer = new StreamWriter(stream))
                            {
                                writer.WriteLine(strTemp);
                            }
                        }
                    }
                    refreshMyFavorit();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            refreshMyFavorit();
        }

        private void PivotItem_Loaded(object sender, RoutedEventArgs e)
        {
            refreshMyFavorit();
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "市民";
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {
            autoCompleteBox1.Text = "南軟";
        }

        private void PivotRoot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The app bar is shown only on route tabs (index 2 and up) and hidden on the two fixed
            // items.
            if (PivotRoot.SelectedIndex >= 2)
            {
                this.ApplicationBar.IsVisible = true;
            }
            else
            {
                this.ApplicationBar.IsVisible = false;
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            int index = PivotRoot.SelectedIndex;
            PivotItem p = (PivotItem)PivotRoot.ItemContainerGenerator.ContainerFromIndex(index);
            // Rebuilding all route tabs from the stored selection makes each browser load its page
            // again. When route tabs are added, the pivot moves back to the first of them.
            generateBusPivotItems(strCurrentBusList);
            this.ApplicationBar.IsVisible = true;
        }

        private void PivotRoot_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            // The autocomplete box belongs to the first pivot item, so it is hidden once a swipe
            // settles anywhere else.
            if (PivotRoot.SelectedIndex != 0)
                autoCompleteBox1.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void PivotRoot_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
        }

        private void PivotRoot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // Restores the box when the first item loads and hides it for every other item,
            // matching the swipe handler above.
            if (PivotRoot.SelectedIndex == 0)
                autoCompleteBox1.Visibility = System.Windows.Visibility.Visible;
            else
                autoCompleteBox1.Visibility = System.Windows.Visibility.Collapsed;
        }


    }
}
