/*
 * Lets a Web Forms placeholder keep controls added in code across postbacks. SaveViewState stores,
 * beside the base state, a tree of Pairs naming each child's assembly-qualified type and ID
 * together with its own children. LoadViewState rebuilds that tree with Activator before loading
 * the base state, so the recreated controls exist when their view state and posted data arrive,
 * and raises ControlRestored for each control it recreates.
 */
using System;
using System.Web;
using System.Web.UI;
using DecisionsFramework.Design.Form;
using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Options;
using System.Web.UI.WebControls;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Flow;
using System.Web.Routing;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Report;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Controls
{
    [Serializable]
    public delegate void DynamicControlEventHandler(object sender, DynamicControlEventArgs e);

    /// <summary>
    /// Chooses what saving does with a control whose ID is null: skip it, store it with an empty
    /// ID, or throw.
    /// </summary>
    public enum HandleDynamicControls
    {
        DontPersist,

        Persist,

        ThrowException
    }

    /// <summary>
    /// A PlaceHolder that remembers the controls added to it at run time (their type and ID, and
    /// their own children) in view state, and creates them again on postback before their view state
    /// and posted data are loaded.
    /// </summary>
    public class DynamicControlsPlaceholder : PlaceHolder
    {
        public event DynamicControlEventHandler ControlRestored;

        /// <summary>
        /// Defaults to DontPersist, the enum's zero value.
        /// </summary>
        public HandleDynamicControls ControlsWithoutIDs { get; set; }

        protected override void LoadViewState(object savedState)
        {
            // state[0] holds the child tree and state[1] the base state, matching the array built
            // in SaveViewState.
            object[] state = (object[])savedState;
            RestoreChildren(this, (Pair[])state[0]);
            base.LoadViewState(state[1]);
        }

        protected override object SaveViewState()
        {
            return new object[] { PersistChildren(this), base.SaveViewState() };
        }

        private Pair[] PersistChildren(Control parent)
        {
            var children = new System.Collections.Generic.List<Pair>();
            foreach (Control control in parent.Controls)
            {
                if (control.ID == null)
                {
                    if (ControlsWithoutIDs == HandleDynamicControls.ThrowException)
                        throw new InvalidOperationException("Dynamic control of type " + control.GetType() + " has no ID");
                    if (ControlsWithoutIDs == HandleDynamicControls.DontPersist)
                        continue;
                }
                // A type marked with DoNotPersistChildrenAttribute, directly or inherited, is
                // stored with a null child list.
                bool keepChildren = control.GetType().GetCustomAttributes(typeof(DoNotPersistChildrenAttribute), true).Length == 0;
                // Stored as "type|id", e.g. "System.Web.UI.WebControls.TextBox, System.Web,
                // …|txtName"; a null ID leaves the text after the bar empty.
                children.Add(new Pair(control.GetType().AssemblyQualifiedName + "|" + control.ID, keepChildren ? PersistChildren(control) : null));
            }
            return children.ToArray();
        }

        private void RestoreChildren(Control parent, Pair[] children)
        {
            foreach (Pair child in children)
            {
                string[] typeAndId = ((string)child.First).Split('|');
                // Type.GetType with throwOnError true fails if the type cannot be loaded, and the
                // type needs a parameterless constructor.
                Control control = (Control)Activator.CreateInstance(Type.GetType(typeAndId[0], true));
                // An empty ID part leaves the recreated control without an ID.
                if (typeAndId[1].Length > 0) control.ID = typeAndId[1];
                parent.Controls.Add(control);
                if (child.Second != null) RestoreChildren(control, (Pair[])child.Second);
                // Children are restored and announced before their parent's event, and the sender
                // is always the placeholder.
                if (ControlRestored != null) ControlRestored(this, new DynamicControlEventArgs(control));
            }
        }
    }
}
