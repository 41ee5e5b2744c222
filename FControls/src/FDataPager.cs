namespace FControls
{
    /// <summary>
    /// A pager under a paged grid: FPageNavigation's page buttons, telling the screen the page the
    /// user moved to (one-based).
    /// </summary>
    public class FDataPager : FPageNavigation
    {
        public delegate void PageChangedHandler(int CurrentPage);

        public event PageChangedHandler OnPageChanged;

        public FDataPager()
        {
            PageChanged += (sender, e) =>
            {
                if (OnPageChanged != null)
                    OnPageChanged((int)e.CurrentPage + 1);
            };
        }
    }
}
