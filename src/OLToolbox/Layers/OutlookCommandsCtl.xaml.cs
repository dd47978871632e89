/*
 * Builds the control and hands its view model the lstItems list, so that picking a search result
 * can scroll to it and select it.
 */
#pragma warning disable 1591

using System.Windows;
using System.Windows.Controls;


namespace OLToolbox.Layers
{
  public partial class OutlookCommandsCtl : UserControl
  {
    internal readonly OutlookCommandsVM vm;

    public OutlookCommandsCtl()
    {
      InitializeComponent();
      DataContext = vm = new OutlookCommandsVM(lstItems);
    }
  }
}
