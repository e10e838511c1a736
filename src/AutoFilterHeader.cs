using System.Windows.Controls;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Column header showing the column's name above a combo box of the values to filter by.
    /// </summary>
    public class AutoFilterHeader : StackPanel
    {
        private readonly TextBlock mTextBlock = new TextBlock();

        public AutoFilterHeader()
        {
            FilterCombo = new ComboBox();
            Children.Add(mTextBlock);
            Children.Add(FilterCombo);
        }

        public string Text
        {
            get { return mTextBlock.Text; }
            set { mTextBlock.Text = value; }
        }

        public ComboBox FilterCombo { get; private set; }
    }
}
