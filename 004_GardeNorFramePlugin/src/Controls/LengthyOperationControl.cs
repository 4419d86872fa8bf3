/*
 * Drives a progress bar and a read-only status text: InitProgress resets the bar and sets its
 * range, then repeated ShowProgress calls update the text and value, while Show and Hide toggle
 * both.
 */
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls
{
    /// <summary>
    /// Control displayed while performing a lengthy operation, showing its progress and current action.
    /// </summary>
    public partial class LengthyOperationControl : UserControl
    {
        public LengthyOperationControl()
        {
            InitializeComponent();
        }
        
        public void Show()
        {
            progressBar.Visibility = Visibility.Visible; 
            currentAction.Visibility = Visibility.Visible; 
        }
        
        public void Hide()
        {
            // Hidden keeps the layout space reserved, unlike Collapsed in InitProgress.
            progressBar.Visibility = Visibility.Hidden; 
            currentAction.Visibility = Visibility.Hidden; 
        }
        
        public void InitProgress(int itemsTotal)
        {
            progressBar.Value = 0.00;           
            // A negative total, such as -1, collapses the bar and leaves Maximum as it was.
            if (itemsTotal < 0)
            {
                progressBar.Visibility = Visibility.Collapsed; 
            }
            else
            {               
                progressBar.Visibility = Visibility.Visible; 
                progressBar.Maximum = itemsTotal;
            }
        }

        public void ShowProgress(string statusMessage, int itemsCompleted)
        {           
            currentAction.Text = statusMessage;
            // Out-of-range counts are ignored: with Maximum 10, a count of 12 keeps the old value,
            // though the text still changes.
            if (itemsCompleted >= progressBar.Minimum && itemsCompleted <= progressBar.Maximum)
            {
                progressBar.Value = itemsCompleted;
            }
        }

        /// <summary>
        /// Always returns false, so callers polling it never stop early.
        /// </summary>
        public bool IsCanceled()
        {
            return false; // no cancel operation for now
        }       
    }  
}
