/*
 * Content of the DateTimeBox drop-down, whose dateControl and btnCancel DateTimeBox uses. When
 * VALLATECControlManager.RESOURCES is set, it is merged into this control's resources so its XAML
 * can use those shared entries.
 */
using System.Windows;

namespace DalroFen.component
{
    /// <summary>
    /// Interaktionslogik für DateTimeBoxPopup.xaml
    /// </summary>
    public partial class DateTimeBoxPopup : System.Windows.Controls.UserControl
    {
        public DateTimeBoxPopup()
        {
            InitializeComponent();
            if(VALLATECControlManager.RESOURCES != null)
            {
                this.Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }
           
        }

        
    }
}
