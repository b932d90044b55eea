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
using RenriZa.UserHandler;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Report;
using DecisionsFramework.ServiceLayer.Actions.Common;
using RenriZa;
using RenriZa.Controls.MethodElements;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Utilities;

namespace RenriZa.Controls
{
    [Serializable]
    public delegate void DynamicControlEventHandler(object sender, DynamicControlEventArgs e);

    public enum HandleDynamicControls
    {
        DontPersist,

        Persist,

        ThrowException
    }
}
