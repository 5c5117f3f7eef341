/*
 * Only loads the designer's XAML layout through InitializeComponent and has no handlers of its
 * own.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace LanraRo.EasyExcel.Design
{
  public partial class MoveSheetDesigner
  {
    public MoveSheetDesigner()
    {
      InitializeComponent();
    }
  }
}
