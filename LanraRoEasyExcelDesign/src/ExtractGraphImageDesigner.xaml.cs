/*
 * Designer code-behind whose folder button lets the user choose a directory, which is stored in
 * the activity's ImageFolder argument.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace LanraRo.EasyExcel.Design
{
  /// <summary>
  /// Interaction logic for ExtractGraphImageDesigner.xaml
  /// </summary>
  public partial class ExtractGraphImageDesigner
  {
    public ExtractGraphImageDesigner()
    {
      InitializeComponent();
    }

    private void btnFolder_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
      // This shows the dialog's New Folder button, so a destination folder can be created from the
      // picker itself.
      dialog.ShowNewFolderButton = true;


      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // Only an OK result writes SelectedPath, as a literal string argument that replaces any
        // prior ImageFolder value.
        ModelItem.Properties[@"ImageFolder"].SetValue(new System.Activities.InArgument<string>(dialog.SelectedPath));
      }
    }
  }
}
