using System;
using System.Text;
using RENRILIO.RalsaFen.PlugInUtility;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;
using System.Windows.Forms;
using RENRILIO.RalsaFen.PlugInApi;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// This class creates a handler/callback that is used for diagnostics. When this handler
    /// gets created, it will be hooked to the chosen node. When someone clicks on the icon
    /// adjacent(this might change in the future) to the node the callback will be invoked
    /// and the diagnostics shown.
    /// This diagnostics is supposed to have all of the information that will be necessary to diagnose
    /// any issue in the client and will later be used to improve the UI and user friendliness of the
    /// client with minimal changes to the diagnostic module. If some change has to be done to the
    /// diagnostic module, all the information necessary to determine why those steps have to be
    /// taken will be described here.
    /// </summary>
    internal class DiagnosticHandler : NonThreadEventHandler
    {
        public DiagnosticHandler( TaskSession taskSession, ISelectionManager selectionManger )
            : base( "Diagnostic", null, 0, -1, taskSession, selectionManger )
        {
        }

        protected override void TaskCallback( object sender, EventArgs e )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append( "Object type: " );
            sb.Append( this.Node.GetType() );
            sb.Append( "\n" );
            sb.Append( "Name: " );
            sb.Append( this.Node.DisplayName );
            sb.Append( "\n" );
            sb.Append( "Path: " );
            sb.Append( this.Node.Path );
            sb.Append( "\n" );
            sb.Append( "SelectionType: " );
            sb.Append( this.Node.MarkingType.ToString() );
            sb.Append( "\n" );
            sb.Append( "Number of children: " );
            sb.Append( this.Node.GetImmediateChildrenCount().ToString() );
            sb.Append( "\n" );
            sb.Append( "Number of marked children: " );
            sb.Append( this.Node.MarkedChildrenCount.ToString() );
            sb.Append( "\n" );
            sb.Append( "Number of unmarked children: " );
            sb.Append( this.Node.UnmarkedChildrenCount.ToString() );
            sb.Append( "\n" );
            sb.Append( "Number of unselectable children: " );
            sb.Append( this.Node.UnselectableChildrenCount.ToString() );
            sb.Append( "\n" );

            if( this.Node is ParentNode )
            {
                sb.Append( "Number of partially marked children: " );
                sb.Append( ( (ParentNode)this.Node ).numOfPartiallyMarkedChildren.ToString() );
                sb.Append( "\n" );
                sb.Append( "Number of positive inclined children: " );
                sb.Append( ( (ParentNode)this.Node ).numOfPositiveInclined.ToString() );
                sb.Append( "\n" );
            }

            sb.Append( "SelectionInclination: " );
            sb.Append( this.Node.MarkingInclination.ToString() );
            sb.Append( "\n" );

            sb.Append( "PreviousMarkingInclination: " );
            sb.Append( this.Node.PreviousMarkingInclination.ToString() );
            sb.Append( "\n" );

            sb.Append( "Internal marking state: " );
            sb.Append( this.Node.InternalMarkingState.ToString() );
            sb.Append( "\n" );

            sb.Append( "Previous internal marking state: " );
            sb.Append( this.Node.PreviousInternalMarkingState.ToString() );
            sb.Append( "\n" );

            sb.Append( "Marking state: " );
            sb.Append( this.Node.MarkingState.ToString() );
            sb.Append( "\n" );

            sb.Append( "Previous marking state: " );
            sb.Append( this.Node.PreviousMarkingState.ToString() );
            sb.Append( "\n" );

            MessageBox.Show( sb.ToString() );

        }

    }
}
