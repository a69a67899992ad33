/*
 * A ribbon command that runs a button's CommandParameter text in the active drawing. It always
 * reports itself as executable and never raises CanExecuteChanged. Nothing happens when the
 * parameter is not a RibbonButton, when the button has no CommandParameter, or when no document is
 * open.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using System;
using System.Windows.Input;

namespace DeliverySaveRibbon
{
    public class RibbonCommandHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if(parameter is Autodesk.Windows.RibbonButton)
            {
                var button = (Autodesk.Windows.RibbonButton)parameter;
                if(button.CommandParameter != null)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                    if(doc != null)
                        doc.SendStringToExecute(button.CommandParameter.ToString(), true, false, false);
                }
            }
        }
    }
}
