/*
 * Moves a block one grid column at a time across the ProgrammingPanel's CellGrid. Start finds the
 * panel and marks the block's cells as Pushable with this GameObject. Each push starts a
 * 0.6-second linear slide by GridCellWidth, clears the old cells, shifts GridCoords by one column
 * and marks the new ones.
 */
using UnityEngine;
using Prime31.ZestKit;

public class PushableObject : MonoBehaviour
{	
	[SerializeField] private int     m_width  = 2;
	[SerializeField] private int     m_height = 1;

	private Vector2            m_gridCoords;
	private ProgrammingPanel   m_programmingPanel;
	private ITween<Vector2>    m_pushTween;
	
	public int Width
	{
		get
		{
			return m_width;
		}
	}
	
	public int Height
	{
		get
		{
			return m_height;
		}
	}
	
	public Vector2 GridCoords
	{
		get
		{
			return m_gridCoords;
		}
		
		set
		{
			m_gridCoords = value;
		}
	}
	
	public bool CanPushToRight
	{
		get 
		{
			return true; 
		}
	}
	
	public bool CanPushToLeft
	{
		get 
		{
			return true; 
		}
	}
	
	// Use this for initialization
	void Start()
	{
		this.m_programmingPanel = FindObjectOfType<ProgrammingPanel>();
		// Marks cells from whatever GridCoords holds at Start. Push calls need the panel found
		// here.
		SetOccupiedCellProperties(CellType.Pushable, this.gameObject);
	}
	
	public void PushToRight()
	{
		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		Vector2 newPos = rt.anchoredPosition;
		newPos .x += m_programmingPanel.GridCellWidth;
		
		this.m_pushTween = rt.ZKanchoredPositionTo( newPos, 0.6f ).setEaseType( EaseType.Linear );
		this.m_pushTween.start();

		// Clearing before moving keeps shared cells correct: a block of width 2 at column 3 clears
		// 3 and 4, moves to 4, then marks 4 and 5.
		SetOccupiedCellProperties(CellType.Empty, null);

		this.GridCoords = new Vector2(this.GridCoords.x + 1, this.GridCoords.y);

		SetOccupiedCellProperties(CellType.Pushable, this.gameObject);
	}
	
	public void PushToLeft()
	{
		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		Vector2 newPos = rt.anchoredPosition;
		newPos.x -= m_programmingPanel.GridCellWidth;
		
		m_pushTween = rt.ZKanchoredPositionTo( newPos, 0.6f ).setEaseType( EaseType.Linear );
		m_pushTween.start();
		
		SetOccupiedCellProperties(CellType.Empty, null);
		
		GridCoords = new Vector2(GridCoords.x - 1, GridCoords.y);

		SetOccupiedCellProperties(CellType.Pushable, this.gameObject);
	}
	
	private void SetOccupiedCellProperties(CellType cellType, GameObject cellGameObject)
	{
		// CellGrid is indexed [row, column], so dimension 1 counts columns and dimension 0 counts
		// rows.
		int maxDimensionX = m_programmingPanel.CellGrid.GetLength(1);
		int maxDimensionY = m_programmingPanel.CellGrid.GetLength(0);
		
		for (int i = 0; i < Width; ++i)
		{
			// Each out-of-range cell is skipped on its own. In a 10-column grid, a block of width
			// 2 at column 9 marks only column 9, and only row GridCoords.y is ever marked.
			if (((GridCoords.x + i) > maxDimensionX - 1) || ((GridCoords.x + i) < 0) || (GridCoords.y > maxDimensionY - 1) || (GridCoords.y < 0))
			{
				// If we are out of bounds, keep going
				continue;
			}

			// The float coordinates are truncated to ints for indexing.
			Cell cell = m_programmingPanel.CellGrid[(int)GridCoords.y, (int)GridCoords.x + i];
			cell.CellType     = cellType;
			cell.CellGameObject = cellGameObject;
		}
	}

	void Update()
	{
	}
}
