using System.Windows;
using Microsoft.Phone.Controls;

namespace MyTaipeiBus
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// 頁面繫結的 ViewModel，第一次使用時建立。
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                    viewModel = new MainViewModel();
                return viewModel;
            }
        }

        /// <summary>
        /// The frame in which the phone shows the pages.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        // 建構函式
        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
        }
    }
}
