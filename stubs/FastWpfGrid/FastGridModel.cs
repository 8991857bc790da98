// Stand-in for FastWpfGrid's model side: the grid model base (row and column counts, the cells and
// headers it hands the grid, a cell's text) and the cell and block implementations a model fills.
namespace FastWpfGrid
{
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>
    /// Empty in this stub, as is IFastGridCell, unlike FastWpfGrid, where both interfaces declare
    /// members that the grid calls.
    /// </summary>
    public interface IFastGridView
    {
    }

    public interface IFastGridCell
    {
    }

    public enum MouseHoverBehaviours
    {
        HideButtonWhenMouseOut
    }

    public abstract class FastGridModelBase
    {
        public abstract int ColumnCount { get; }

        public abstract int RowCount { get; }

        public virtual IFastGridCell GetColumnHeader(IFastGridView view, int column)
        {
            return new FastGridCellImpl();
        }

        public virtual IFastGridCell GetRowHeader(IFastGridView view, int row)
        {
            return new FastGridCellImpl();
        }

        public virtual IFastGridCell GetCell(IFastGridView view, int row, int column)
        {
            return new FastGridCellImpl();
        }

        public virtual string GetCellText(int row, int column)
        {
            return string.Empty;
        }
    }

    public class FastGridBlockImpl
    {
        public bool IsBold { get; set; }

        public string TextData { get; set; }

        public string ImageSource { get; set; }

        public MouseHoverBehaviours MouseHoverBehaviour { get; set; }

        public object CommandParameter { get; set; }
    }

    public class FastGridCellImpl : IFastGridCell
    {
        public FastGridCellImpl()
        {
            Blocks = new List<FastGridBlockImpl>();
            VisibleText = true;
            VisibleImage = true;
        }

        public List<FastGridBlockImpl> Blocks { get; }

        public Color? BackgroundColor { get; set; }

        public Color? ForegroundColor { get; set; }

        public bool VisibleImage { get; set; }

        public bool VisibleText { get; set; }

        public string ToolTipText { get; set; }

        public int RightAlignBlockCount { get; set; }

        public FastGridBlockImpl AddTextBlock(string text)
        {
            var block = new FastGridBlockImpl { TextData = text };
            Blocks.Add(block);
            return block;
        }

        /// <summary>
        /// This stub ignores width and height, while FastWpfGrid stores them on the image block.
        /// </summary>
        public FastGridBlockImpl AddImageBlock(string image, int width, int height)
        {
            var block = new FastGridBlockImpl { ImageSource = image };
            Blocks.Add(block);
            return block;
        }
    }
}
