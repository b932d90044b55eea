/*
 * Event arguments that carry one control, set in the constructor and exposed read-only through
 * DynamicControl.
 */
using System;
using System.Web.UI;

namespace RenriZa.Controls
{
    public class DynamicControlEventArgs
        : EventArgs
    {               
        private Control _dynamicControl;
        public Control DynamicControl
        {
            get { return this._dynamicControl; }
        }

        public DynamicControlEventArgs(Control dynamicControl)
        {
            this._dynamicControl = dynamicControl;
        }
    }
}
