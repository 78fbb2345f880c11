namespace Box.GlobalLibrary
{
    /// <summary>
    /// Sets the Image for each type of file format or specified file formats.
    /// </summary>
    public class ServerExplorerNode : System.Windows.Forms.TreeNode
    {
        public ServerExplorerNode()
        { }

        /// <summary>
        /// Both keys are set so the node keeps the same icon when it is selected.
        /// </summary>
        public ServerExplorerNode(string text, string imageKey)
        {
            this.Text = text;
            this.ImageKey = imageKey;
            this.SelectedImageKey = imageKey;
        }

        /// <summary>
        /// This holds whatever the caller attaches; this class never reads it.
        /// </summary>
        public object DataContext
        {
            get;
            set;
        }
    }
}
