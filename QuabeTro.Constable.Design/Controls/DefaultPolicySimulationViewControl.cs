/*
 * Shows an instance tree that fills the control, with a policy simulation adapter as its root, and
 * runs a policy action when the user double-clicks it or presses Enter on it. Setting Policy
 * passes the policy to the adapter and redraws the tree. When the adapter asks for all views to
 * refresh, the tree is redrawn and fully expanded. Selection changes in the tree are raised again
 * as this control's SelectionChanged. An exception from running an action goes to
 * DesignHelper.ShowError and is not rethrown.
 */
using System;
using System.Windows.Forms;

using QuabeTro.Constable;
using QuabeTro.Constable.Design.Views;
using QuabeTro.Constable.Model;
using QuabeTro.Design;
using QuabeTro.Design.Controls;

using Action = QuabeTro.Constable.Model.Action;

namespace QuabeTro.Constable.Design.Controls
{
   /// <summary>
   /// Default view for the policy
   /// </summary>
   public class DefaultPolicySimulationViewControl : ContainerControl, IPolicySimulationView
   {
      //---------------------------------------------------------------------
      /// <summary>
      /// Gets the selected instance
      /// </summary>
      /// <value>The selected instance</value>
      public object SelectedInstance
      {
         get
         {
            // Read from the inner tree each time, so it matches what was current when
            // SelectionChanged fired.
            return _view.SelectedInstance;
         }
      }

      #region IPolicySimulationView Members
      //---------------------------------------------------------------------------
      /// <summary>
      /// This event should be raised when the selection changes in the view
      /// </summary>
      public event EventHandler SelectionChanged;
      //---------------------------------------------------------------------------
      /// <summary>
      /// Gets or sets the policy for this view
      /// </summary>
      /// <value>The policy</value>
      public AuthorizationPolicy Policy
      {
         get
         {
            return _policy;
         }
         set
         {
            // The field is stored before the adapter is updated, so ExecuteSelectedAction runs
            // actions on the same policy the tree shows. A null policy is accepted, and actions
            // then do nothing.
            _policy = value;
            _viewAdapter.Policy = _policy;
            // The redraw comes after the adapter has the new policy, so the tree is rebuilt from
            // it rather than from the old one.
            _view.Refresh();
         }
      }
      //---------------------------------------------------------------------------
      /// <summary>
      /// Gets the view's properties (to be used in the property browser).
      /// </summary>
      /// <value>The view properties</value>
      public object ViewProperties
      {
         // No view settings are offered to the property browser.
         get { return null; }
      }
      #endregion

      #region Non-public Members
      //---------------------------------------------------------------------------
      /// <summary>
      /// Constructor for the DefaultPolicySimulationViewControl
      /// </summary>
      public DefaultPolicySimulationViewControl()
         : base()
      {
        // Layout stays suspended until the tree has been docked and added, so it is laid out once.
        SuspendLayout();

        _view = new InstanceView();
        _view.Dock = DockStyle.Fill;
        _view.SelectionChanged += new EventHandler( HandleViewSelectionChanged );
        _view.EnterPressed += new KeyEventHandler( HandleViewEnterPressed );
        _view.DoubleClick += new EventHandler( HandleViewDoubleClick );
        Controls.Add( _view );
        
        _viewAdapter = new PolicySimulationViewAdapter();
        // The handler is attached before the adapter becomes the root, so no refresh request from
        // the adapter is missed.
        _viewAdapter.RefreshAllViews += new EventHandler(HandleViewAdapterRefreshAllViews);
        // The tree takes its content from the adapter, so policy changes reach the tree only
        // through the adapter.
        _view.RootInstance = _viewAdapter;

        ResumeLayout();
      }
      //---------------------------------------------------------------------------
      /// <summary>
      /// Returns a string that represents the current object
      /// </summary>
      /// <returns>A string that represents the current object</returns>
      public override string ToString()
      {
         return ResHelper.GetString( "Info.DefaultPolicySimulationView" );
      }
      //---------------------------------------------------------------------------
      private void HandleViewAdapterRefreshAllViews( object sender, EventArgs e )
      {
         _view.Refresh();
         // Expanding after the redraw opens every node of the newly built tree.
         _view.ExpandAll();
      }
      //---------------------------------------------------------------------
      private void HandleViewSelectionChanged( object sender, EventArgs e )
      {
         // Raised with this control as the sender and the tree's event args.
         OnSelectionChanged( e );
      }
      //---------------------------------------------------------------------
      private void HandleViewDoubleClick( object sender, EventArgs e )
      {
         ExecuteSelectedAction();
      }
      //---------------------------------------------------------------------
      private void HandleViewEnterPressed( object sender, KeyEventArgs e )
      {
         ExecuteSelectedAction();
      }
      //---------------------------------------------------------------------
      private void ExecuteSelectedAction()
      {
         try
         {
            // Any selected node that is not an Action is skipped without a message, and so is any
            // node when no policy is set.
            if( _policy != null && _view.SelectedInstance is Action )
            {
               _policy.ExecuteAction( ( Action )_view.SelectedInstance );
            }
         }
         catch( Exception ex )
         {
            // Catches every exception, including those from the policy, so a failed action does
            // not escape the UI event handler.
            DesignHelper.ShowError( ex );
         }
      }
      //---------------------------------------------------------------------------
      private void OnSelectionChanged( EventArgs e )
      {
         // The null check skips raising the event when no handler is attached.
         if( SelectionChanged != null )
         {
            SelectionChanged( this, e );
         }
      }
      #endregion

      #region Members
      private InstanceView _view;
      private PolicySimulationViewAdapter _viewAdapter;
      private AuthorizationPolicy _policy;
      #endregion
   }
}
