/*
 * Shows an AI action tree as a scrollable list of indented rows that the user opens and closes one
 * branch at a time. The panel keeps a flat list of visible rows in tree order, each linked to its
 * parent row, and the list view fills pooled row cells from that list. Each click edits the flat
 * list and then reloads the list view. A row's Analyze button opens a calculation tree panel,
 * which can call back into ReloadData.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.AI.ActionTree;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.AI.CalculationTree;

internal class ActionTreeVisPanelController : NonModalPanelController, IListViewController
{
	private static log4net.ILog Log = log4net.LogManager.GetLogger( typeof( ActionTreeVisPanelController ) );

	/// <summary>
	/// When set, ReloadData takes the root from the character's current AI on every reload; when
	/// null, the fixed VisualizedAI root is used.
	/// </summary>
	private CharacterView Character;
	private ActionTreeNodeView VisualizedAI;
	/// <summary>
	/// Rows in display order. Each expanded row is followed directly by all of its visible
	/// descendants, and Retract relies on this to remove a branch as one contiguous run.
	/// </summary>
	private List<NodeData> VisibleList;
	private ListViewController NodeListView;
	private static readonly float PanelWidth = ActionTreeListViewItemController.Size.x + 40;
	private static readonly Rect ContentsRect = new Rect(0, 0, PanelWidth, 520);



	protected override GameObject GetContents( )
	{
		GameObject contentsContainer = UIFactory.CreateEmpty( null );
		UIFactory.SetSize( contentsContainer, ContentsRect.width, ContentsRect.height );

		NodeListView = ListViewController.Create( contentsContainer );
		UIFactory.SetPositionInFixedParent( NodeListView.gameObject, ContentsRect );
		NodeListView.InitializeListViewController( this );

		return contentsContainer;
	}



	public void InitializeActionTreeVisPanelController( GameManager gameManager, LazyText title, ActionTreeNodeView visualizedAI )
	{
		InitializeNonModalPanelController( gameManager, title );

		VisualizedAI = visualizedAI;

		// ReloadData must run first because it creates the root row that Expand then opens one
		// level deep.
		ReloadData();
		Expand( VisibleList[ 0 ] );
	}
	public void InitializeActionTreeVisPanelController( GameManager gameManager, CharacterView character )
	{
		InitializeNonModalPanelController( gameManager, LazyText.Get( "Visualization for AI currently used by ", character ) );

		Character = character;

		ReloadData();
		Expand( VisibleList[ 0 ] );
	}



	/// <summary>
	/// Rebuilds the rows from the current root and keeps which branches were open. Each new row is
	/// matched against the old rows by Node.Equals. If a matching old row was expanded, the new
	/// row's children are inserted right after it. The loop bound grows as rows are inserted, so
	/// those children are checked in turn and nested open branches are restored depth first.
	/// </summary>
	public void ReloadData( )
	{
		if ( VisibleList == null )
			VisibleList = new List<NodeData>() { new NodeData( null, Character == null ? VisualizedAI : Character.CurrentAI, 0 ) };
		else
		{
			var visibleListBackup = VisibleList;

			VisibleList = new List<NodeData>() { new NodeData( null, Character == null ? VisualizedAI : Character.CurrentAI, 0 ) };

			for ( int i = 0; i < VisibleList.Count; i++ )
			{
				foreach ( var node in visibleListBackup )
				{
					if ( node.Node.Equals( VisibleList[ i ].Node ) && node.IsExpanded )
					{
						// Each child is inserted at i + 1, and the children are walked in reverse,
						// so they end up in their original order. A child with no children of its
						// own starts out marked expanded. It therefore shows '-', and clicking it
						// goes to Retract, which leaves it alone.
						foreach ( var nextNode in VisibleList[ i ].Node.NextNodes.Reverse() )
							VisibleList.Insert( i + 1, new NodeData( VisibleList[ i ], nextNode, VisibleList[ i ].Depth + 1, !nextNode.NextNodes.Any() ) );

						VisibleList[ i ].IsExpanded = true;

						break;
					}
				}
			}
		}

		NodeListView.ReloadData();
	}

	private void ExpandAll( NodeData node )
	{
		int expIndex = VisibleList.IndexOf( node );

		ExpandAll( expIndex, expIndex );
	}
	/// <summary>
	/// Each inserted child raises endIndex, so the loop also visits it. For example, a row R with
	/// children A and B, each of which has one leaf, is visited as R, A, A1, B, B1, giving five
	/// rows.
	/// </summary>
	private void ExpandAll( int startIndex, int endIndex )
	{
		for ( int i = startIndex; i <= endIndex; i++ )
		{
			// Rows that are already expanded, including every leaf, are skipped so their children
			// are not inserted again.
			if ( !VisibleList[ i ].IsExpanded )
			{
				foreach ( var nextNode in VisibleList[ i ].Node.NextNodes.Reverse() )
				{
					VisibleList.Insert( i + 1, new NodeData( VisibleList[ i ], nextNode, VisibleList[ i ].Depth + 1, !nextNode.NextNodes.Any() ) );
					endIndex++;
				}

				VisibleList[ i ].IsExpanded = true;
			}
		}

		NodeListView.ReloadData();
	}
	private void ExpandAll( )
	{
		ExpandAll( 0, VisibleList.Count - 1 );
	}

	/// <summary>
	/// Inserts only the next level, in original order, directly after the node's row. The click
	/// handler calls this only for rows not marked expanded.
	/// </summary>
	private void Expand( NodeData node )
	{
		int expIndex = VisibleList.IndexOf( node );

		foreach ( var nextNode in node.Node.NextNodes.Reverse() )
			VisibleList.Insert( expIndex + 1, new NodeData( node, nextNode, VisibleList[ expIndex ].Depth + 1, !nextNode.NextNodes.Any() ) );

		VisibleList[ expIndex ].IsExpanded = true;
		NodeListView.ReloadData();
	}
	/// <summary>
	/// Leaf rows are left unchanged and stay marked expanded. Otherwise, rows after the node are
	/// removed while their parent chain leads back to it, and the first row outside the branch ends
	/// the loop.
	/// </summary>
	private void Retract( NodeData node )
	{
		if ( node.Node.NextNodes.Any() )
		{
			int retIndex = VisibleList.IndexOf( node );

			while ( retIndex < VisibleList.Count - 1 && IsInSubtree( VisibleList[ retIndex + 1 ], VisibleList[ retIndex ] ) )
				VisibleList.RemoveAt( retIndex + 1 );

			VisibleList[ retIndex ].IsExpanded = false;
			NodeListView.ReloadData();
		}
	}
	/// <summary>
	/// Compares rows by reference up the whole parent chain. It returns true for any depth below
	/// the given row, but not for the row itself.
	/// </summary>
	private bool IsInSubtree( NodeData child, NodeData parent )
	{
		while ( child != null )
		{
			if ( child.Parent == parent )
				return true;

			child = child.Parent;
		}

		return false;
	}

	/// <summary>
	/// Does nothing outside debug mode. After the request, the PleaseWait object is deactivated.
	/// </summary>
	private void ExecuteIfAction( NodeData nodeData )
	{
		if ( !GameManager.Game.Debug.IsDebugMode )
			return;

		Log.Info( "Making request to execute action: " + nodeData.Node.Name );
		GameManager.Game.AI.ExecuteIfAction( nodeData.Node );

		GameManager.PleaseWait.gameObject.SetActive( false );
	}



	/// <summary>
	/// The list view reads the row count from VisibleList. Every row uses the same cell size and
	/// the single cell type "Default".
	/// </summary>
	public int GetNumItems( )
	{
		return VisibleList.Count;
	}
	public Vector2 GetCellSize( )
	{
		return ActionTreeListViewItemController.Size;
	}
	public string GetCellType( int index )
	{
		return "Default";
	}
	public ExtendedBehaviour CreateCell( string cellType )
	{
		return MainManager.GlobalObjectPool.Get<ActionTreeListViewItemController>( null );
	}
	public void UpdateCell( int index, ExtendedBehaviour cell )
	{
		( cell as ActionTreeListViewItemController ).InitializeActionTreeListViewItemController( GameManager, this, VisibleList[ index ] );
	}
	public void DestroyCell( ExtendedBehaviour cell )
	{
		MainManager.GlobalObjectPool.Release( cell as PooledBehaviour );
	}




	private class ActionTreeListViewItemController : PooledBehaviour
	{
		public static readonly Vector2 Size = new Vector2( 940, 20 );
		/// <summary>
		/// The 940-wide row is split into the name from 0 to 790, the analysis text from 790 to
		/// 890, and the Analyze button from 890 to 940.
		/// </summary>
		private static readonly Rect NameTextRect = new Rect( 0, 0, Size.x - 150, Size.y );
		private static readonly Rect AnalysisTextRect = new Rect( NameTextRect.xMax, 0, 100, Size.y );
		private static readonly Rect AnalyzeUtilityBtnRect = new Rect( AnalysisTextRect.xMax, 0, 50, Size.y );



		private GameManager GameManager;
		private ActionTreeVisPanelController ListController;
		private NodeData NodeData;

		private TextRenderer NameText;
		private TextRenderer AnalysisText;
		private ButtonController AnalyzeUtilityButton;



		private void Awake( )
		{
			name = "Action Tree List List View Item (Uninitialized)";

			if ( gameObject.GetComponent<RectTransform>() == null )
				gameObject.AddComponent<RectTransform>();
			UIFactory.SetSize( gameObject, Size.x, Size.y );

			var noHoverColor = new Color( 0.25f, 0.25f, 0.25f, 0.5f );
			gameObject.AddComponent<Image>().SetConcise( noHoverColor, MainManager.ResourceManager.GetImage( "bottomborder1px" ), type: Image.Type.Sliced );

			NameText = TextRenderer.CreateWithinContainer( gameObject );
			NameText.margin = new Vector4( 2, 2, 2, 2 );
			NameText.gameObject.AddComponent<PointerClickHandler>().PointerClicked += ActionTreeListViewItemController_PointerClicked;
			UIFactory.SetPositionInFixedParent( NameText.ContainerObject, NameTextRect );

			AnalysisText = TextRenderer.CreateWithinContainer( gameObject );
			AnalysisText.margin = new Vector4( 2, 2, 2, 2 );
			UIFactory.SetPositionInFixedParent( AnalysisText.ContainerObject, AnalysisTextRect );

			AnalyzeUtilityButton = UIFactory.CreateWithComponent<ButtonController>( gameObject );
			AnalyzeUtilityButton.SetText( "Analyze" );
			UIFactory.SetPositionInFixedParent( AnalyzeUtilityButton.gameObject, AnalyzeUtilityBtnRect );
			AnalyzeUtilityButton.Clicked += AnalyzeUtilityButton_Clicked;
		}
		/// <summary>
		/// Called each time a pooled cell is bound to a row, so every visible part is reset from
		/// nodeData.
		/// </summary>
		public void InitializeActionTreeListViewItemController( GameManager gameManager, ActionTreeVisPanelController listController, NodeData nodeData )
		{
			GameManager = gameManager;
			ListController = listController;
			NodeData = nodeData;


			LazyText nameTextBuilder = LazyText.Get();

			// Four spaces per depth level, so a row at depth 2 starts with eight spaces before its
			// '+' or '-'.
			for ( int i = 0; i < nodeData.Depth; i++ )
				nameTextBuilder.Append( "    " );

			nameTextBuilder.Append( nodeData.IsExpanded ? "- " : "+ " );

			nameTextBuilder.Append( nodeData.Node.Name );

			NameText.InitializeTextRenderer( gameManager, TextType.Content, TextAlignmentOptions.Left, nameTextBuilder, TextLinkMode.Active );
			AnalysisText.InitializeTextRenderer( gameManager, TextType.Content, TextAlignmentOptions.Right, LazyText.Get( nodeData.Node.Analysis ), TextLinkMode.Inactive );

			// The button is shown only when the node has a utility calculation, because that
			// calculation is what the opened panel displays.
			AnalyzeUtilityButton.gameObject.SetActive( nodeData.Node.Utility != null );
		}

		/// <summary>
		/// Tab takes priority. Otherwise an open row collapses, and a closed row opens its whole
		/// branch with either Shift key held, or one level without Shift.
		/// </summary>
		private void ActionTreeListViewItemController_PointerClicked( object sender, PointerEventData eventData )
		{
			if ( Input.GetKey( KeyCode.Tab ) )
				ListController.ExecuteIfAction( NodeData );
			else if ( NodeData.IsExpanded )
				ListController.Retract( NodeData );
			else if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) )
				ListController.ExpandAll( NodeData );
			else
				ListController.Expand( NodeData );
		}

		private void AnalyzeUtilityButton_Clicked( object sender, PointerEventData eventData )
		{
			var panel = UIFactory.CreateWithComponent<CalculationTreeVisPanelController>( GameManager.MainUICanvas );
			panel.InitializeCalculationTreeVisPanelController( GameManager, ListController, NodeData.Node );
		}
	}
	/// <summary>
	/// One visible row: the node it shows, its parent row, its indent depth, and whether its
	/// children are currently listed.
	/// </summary>
	private class NodeData
	{
		public NodeData Parent;
		public ActionTreeNodeView Node;

		public int Depth;
		public bool IsExpanded;

		public NodeData( NodeData parent, ActionTreeNodeView node, int depth, bool isExpanded = false )
		{
			Parent = parent;
			Node = node;

			Depth = depth;
			IsExpanded = isExpanded;
		}
	}
}
