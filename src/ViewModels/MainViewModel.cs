namespace MyTaipeiBus
{
    public class MainViewModel
    {
        public bool IsDataLoaded { get; private set; }

        /// <summary>
        /// The page fills its own route list, so loading only marks the data as loaded.
        /// </summary>
        public void LoadData()
        {
            this.IsDataLoaded = true;
        }
    }
}
