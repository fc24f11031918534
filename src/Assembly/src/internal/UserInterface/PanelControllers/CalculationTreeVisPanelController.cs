/*
 * Shows a utility calculation tree as indented rows, each with the node's value and up to six of
 * its parameters, and lets the user nudge parameter values by clicking them. Rows live in a flat
 * list in tree order, each linked to its parent row, and the list view fills pooled cells from it.
 * The panel opens fully expanded. Clicking a name expands or collapses branches in the same way as
 * in the action tree panel. After a parameter change, ReRunTrace reloads the linked action tree
 * panel, if there is one, and then redraws this list so the rows reread their values.
 */
using Telmetra.StarDynasties.Engine.AI.ActionTree;
using Telmetra.StarDynasties.Engine.AI.CalculationTree;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class CalculationTreeVisPanelController : NonModalPanelController, IListViewController
{
	private static readonly float PanelWidth = CalculationTreeListViewItemController.Size.x + 40;
	private static readonly Rect ContentsRect = new Rect(0, 0, PanelWidth, 520);

	private List<NodeData> VisibleList;
	private ListViewController NodeListView;

	/// <summary>
	/// Null when the panel is opened without an action tree panel; ReRunTrace then only redraws
	/// this list.
	/// </summary>
	private ActionTreeVisPanelController ActionTreePanel;

	protected override GameObject GetContents( )
	{
		GameObject contentsContainer = UIFactory.CreateEmpty( null );
		UIFactory.SetSize( contentsContainer, ContentsRect.width, ContentsRect.height );

		NodeListView = ListViewController.Create( contentsContainer );
		UIFactory.SetPositionInFixedParent( NodeListView.gameObject, ContentsRect );
		NodeListView.InitializeListViewController( this );

		return contentsContainer;
	}

	/// <summary>
	/// Starts from a single root row and expands every level, so the whole calculation is visible
	/// as soon as the panel opens.
	/// </summary>
	private void InitializeCalculationTreeVisPanelController( GameManager gameManager, ActionTreeVisPanelController actionTreePanel, LazyText bracketedTitle, CalculationNodeView calculationNode )
	{
		InitializeNonModalPanelController( gameManager, LazyText.Get( "Visualization for Utility Calculation for (", bracketedTitle, ")" ) );

		ActionTreePanel = actionTreePanel;

		VisibleList = new List<NodeData>() { new NodeData( null, calculationNode, 0 ) };

		ExpandAll( );
	}
	/// <summary>
	/// The title comes from the node's name and the tree from its Utility calculation.
	/// </summary>
	public void InitializeCalculationTreeVisPanelController( GameManager gameManager, ActionTreeVisPanelController actionTreePanel, ActionTreeNodeView actionTreeNode )
	{
		InitializeCalculationTreeVisPanelController( gameManager, actionTreePanel, actionTreeNode.Name, actionTreeNode.Utility );
	}
	public void InitializeCalculationTreeVisPanelController( GameManager gameManager, LazyText bracketedTitle, CalculationNodeView calculationNode )
	{
		InitializeCalculationTreeVisPanelController( gameManager, null, bracketedTitle, calculationNode );
	}



	private void ExpandAll( NodeData node )
	{
		int expIndex = VisibleList.IndexOf( node );

		ExpandAll( expIndex, expIndex );
	}
	/// <summary>
	/// Each inserted child raises endIndex, so the loop reaches every level below the range. Leaves
	/// are created marked expanded and are therefore skipped.
	/// </summary>
	private void ExpandAll( int startIndex, int endIndex )
	{
		for ( int i = startIndex; i <= endIndex; i++ )
		{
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

	private void Expand( NodeData node )
	{
		int expIndex = VisibleList.IndexOf( node );

		foreach ( var nextNode in node.Node.NextNodes.Reverse() )
			VisibleList.Insert( expIndex + 1, new NodeData( node, nextNode, VisibleList[ expIndex ].Depth + 1, !nextNode.NextNodes.Any() ) );

		VisibleList[ expIndex ].IsExpanded = true;
		NodeListView.ReloadData();
	}
	/// <summary>
	/// Removes the contiguous run of rows below the node whose parent chain leads back to it. Leaf
	/// rows are left unchanged.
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
	/// The action tree is reloaded first and this list is redrawn second, so cells read node values
	/// after the other panel has reloaded.
	/// </summary>
	private void ReRunTrace( )
	{
		if ( ActionTreePanel != null )
			ActionTreePanel.ReloadData( );

		NodeListView.ReloadData( );
	}

	/// <summary>
	/// Walks up the child's parent chain and compares by reference, so it matches any depth below
	/// the given row.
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
	/// The list view's row count is the number of visible rows. All cells share one size and one
	/// type, and cells are taken from and returned to the global pool.
	/// </summary>
	public int GetNumItems( )
	{
		return VisibleList.Count;
	}
	public Vector2 GetCellSize( )
	{
		return CalculationTreeListViewItemController.Size;
	}
	public string GetCellType( int index )
	{
		return "Default";
	}
	public ExtendedBehaviour CreateCell( string cellType )
	{
		return MainManager.GlobalObjectPool.Get<CalculationTreeListViewItemController>( null );
	}
	public void UpdateCell( int index, ExtendedBehaviour cell )
	{
		( cell as CalculationTreeListViewItemController ).InitializeActionTreeListViewItemController( GameManager, this, VisibleList[ index ] );
	}
	public void DestroyCell( ExtendedBehaviour cell )
	{
		MainManager.GlobalObjectPool.Release( cell as PooledBehaviour );
	}





	/// <summary>
	/// A pooled row: Awake builds its controls once per pooled object, and the initialize method
	/// rebinds them to each row.
	/// </summary>
	private class CalculationTreeListViewItemController : PooledBehaviour
	{
		public static readonly Vector2 Size = new Vector2( 940, 20 );
		private static readonly Rect NameTextRect = new Rect( 0, 0, Size.x, 20 );
		private static readonly Vector2 ParamControlSize = new Vector2( 100, 20 );



		private CalculationTreeVisPanelController ListController;
		private NodeData NodeData;

		private TextRenderer NameText;
		private List<TextRenderer> ParamTextList;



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
			NameText.gameObject.AddComponent<PointerClickHandler>().PointerClicked += CalculationTreeListViewItemController_PointerClicked;
			UIFactory.SetPositionInFixedParent( NameText.ContainerObject, NameTextRect );


			ParamTextList = new List<TextRenderer>();

			// Six parameter slots are built once and filled right-aligned later. Slot i sits at x
			// = 940 - (6 - i) * 100, so slot 0 spans 340 to 440 and slot 5 spans 840 to 940.
			for ( int i = 0; i < 6; i++ )
			{
				ParamTextList.Add( TextRenderer.CreateWithinContainer( gameObject ) );
				ParamTextList[ i ].margin = new Vector4( 2, 2, 2, 2 );

				// Copying the counter gives each handler its own slot number. A lambda capturing
				// the for-loop variable itself would share it across iterations and see 6 after
				// the loop.
				int index = i;
				ParamTextList[ i ].gameObject.AddComponent<PointerClickHandler>().PointerClicked += ( object sender, PointerEventData eventData ) => { ParamText_PointerClicked( index, eventData ); };

				UIFactory.SetPositionInFixedParent( ParamTextList[ i ].ContainerObject, new Rect( Size.x - ( 6 - i ) * ParamControlSize.x, 0, ParamControlSize.x, ParamControlSize.y ) );
			}
		}
		public void InitializeActionTreeListViewItemController( GameManager gameManager, CalculationTreeVisPanelController listController, NodeData nodeData )
		{
			ListController = listController;
			NodeData = nodeData;


			// Two decimals with group separators, left-padded to eight characters so that shorter
			// values line up in the column.
			string valueString = nodeData.Node.Value.ToString( "n2" );
			valueString = valueString.PadLeft( 8 );


			LazyText nameTextBuilder = LazyText.Get();

			for ( int i = 0; i < nodeData.Depth; i++ )
				nameTextBuilder.Append( "    " );

			nameTextBuilder.Append( nodeData.IsExpanded ? "- " : "+ " );

			nameTextBuilder.AppendInColor( Color.cyan, valueString );
			nameTextBuilder.Append( " " );
			nameTextBuilder.Append( nodeData.Node.Name );

			NameText.InitializeTextRenderer( gameManager, TextType.Content, TextAlignmentOptions.Left, nameTextBuilder, TextLinkMode.Active );

			// The name narrows by 100 for each shown parameter, up to six. With two parameters it
			// spans 0 to 740, and with six or more it spans 0 to 340.
			UIFactory.SetPositionInFixedParent( NameText.ContainerObject, new Rect( 0, 0, Size.x - ParamControlSize.x * Math.Min(6, this.NodeData.ParamList.Count), NameTextRect.height) );



			// Every slot is hidden first, because a pooled cell may still show the previous row's
			// parameters.
			for ( int i = 0; i < 6; i++ )
				ParamTextList[ i ].ContainerObject.SetActive( false );

			// Parameters fill the rightmost slots. With two parameters the start is 4, so
			// parameter 0 goes in slot 4 and parameter 1 in slot 5. Parameters after the sixth are
			// not shown.
			int startingTextIndex = Math.Max(0, 6 - this.NodeData.ParamList.Count);

			for ( int i = 0; i < Math.Min(6, this.NodeData.ParamList.Count); i++ )
			{
				var paramText = LazyText.Get();
				LazyTextAppendFormattedExtensions.AppendInColor( paramText, RGBColors.Green, this.NodeData.ParamList[ i ].Value.ToString("n2") );
				paramText.Append( " " + this.NodeData.ParamList[ i ].Name );

				ParamTextList[ i + startingTextIndex ].ContainerObject.SetActive( true );
				ParamTextList[ i + startingTextIndex ].InitializeTextRenderer( gameManager, TextType.Content, TextAlignmentOptions.Left, paramText, TextLinkMode.Inactive );
			}
		}

		/// <summary>
		/// Same branch rules as the action tree row, without the Tab execute case.
		/// </summary>
		private void CalculationTreeListViewItemController_PointerClicked( object sender, PointerEventData eventData )
		{
			if ( NodeData.IsExpanded )
				ListController.Retract( NodeData );
			else if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) )
				ListController.ExpandAll( NodeData );
			else
				ListController.Expand( NodeData );
		}
		/// <summary>
		/// Maps the clicked slot back to a parameter index using the same right-aligned offset that
		/// was used to fill it. For example, slot 5 with two parameters gives index 1.
		/// </summary>
		private void ParamText_PointerClicked( int i, PointerEventData eventData )
		{
			int startingTextIndex = Math.Max(0, 6 - NodeData.ParamList.Count);
			int paramIndex = i - startingTextIndex;



			// The base step is 0.1. A right click negates it, and each held Shift, Control or Alt
			// key, left and right counted separately, multiplies it by 10. A right click with left
			// Shift and left Control held gives -1 * 10 * 10 * 0.1 = -10.
			float adjustment = 1f;

			if ( eventData.button == PointerEventData.InputButton.Right )
				adjustment *= -1;

			if ( Input.GetKey( KeyCode.LeftShift ) )
				adjustment *= 10;
			if ( Input.GetKey( KeyCode.RightShift ) )
				adjustment *= 10;

			if ( Input.GetKey( KeyCode.LeftControl ) )
				adjustment *= 10;
			if ( Input.GetKey( KeyCode.RightControl ) )
				adjustment *= 10;

			if ( Input.GetKey( KeyCode.LeftAlt ) )
				adjustment *= 10;
			if ( Input.GetKey( KeyCode.RightAlt ) )
				adjustment *= 10;

			// The change is written through the row's parameter list, and then ReRunTrace redraws
			// both panels.
			NodeData.ParamList[ paramIndex ].Value += adjustment * .1f;
			ListController.ReRunTrace( );
		}
	}
	private class NodeData
	{
		public NodeData Parent;
		public CalculationNodeView Node;
		/// <summary>
		/// Taken from Node.Params once, when the row is built; display, layout and clicks all index
		/// into this list.
		/// </summary>
		public List<ICalculationParam> ParamList;

		public int Depth;
		public bool IsExpanded;

		public NodeData( NodeData parent, CalculationNodeView node, int depth, bool isExpanded = false )
		{
			Parent = parent;
			Node = node;
			ParamList = Node.Params.ToList();

			Depth = depth;
			IsExpanded = isExpanded;
		}
	}
}
