/*
 * Builds the puzzle grid from a text map and answers movement questions about it. LoadMap parses
 * the text, creates one Cell per square plus the Items split out of each cell's type bits, links
 * key cells to gate cells, and then sets each item's z for draw order. Coordinates are stored as x
 * = column and y = row, and a cell's list index is row * cols + col, with row 0 at the bottom. The
 * mummy and result lists only grow while parsing, so Clear must run before a second LoadMap.
 */
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour
{
	/// <summary>
	/// Cell sizes for boards with 8, 10 and 12 rows.
	/// </summary>
	static Vector2 _cellSize8 = new Vector2(0.6f, 0.6f);
	static Vector2 _cellSize10 = new Vector2(0.45f, 0.45f);
	static Vector2 _cellSize12 = new Vector2(0.36f, 0.36f);

	/// <summary>
	/// Board origin used for each of those row counts.
	/// </summary>
	static Vector3 _boardPos8 = new Vector3(-1.67f, -2.61f, 0.0f);
	static Vector3 _boardPos10 = new Vector3(-1.53f, -2.45f, 0.0f);
	static Vector3 _boardPos12 = new Vector3(-1.44f, -2.36f, 0.0f);

	[SerializeField]
	Transform _cellsParent;
	[SerializeField]
	Transform _itemsParent;
	[SerializeField]
	GameObject _cellRef;

	/// <summary>
	/// These hold 6 only until a map's header replaces them.
	/// </summary>
	int _rows = 6;
	int _cols = 6;

	Vector2 _cellSize = _cellSize8;
	/// <summary>
	/// Ratio of the current cell size to the 8-row size; for example 0.45 / 0.6 = 0.75 on a 10-row
	/// board.
	/// </summary>
	float _cellScale = 1.0f;

	List<Cell> _cells = new List<Cell>();
	List<Item> _items = new List<Item>();

	Vector2Int _startExplorerCoords = new Vector2Int();
	Vector2Int _explorerCoords = new Vector2Int();
	/// <summary>
	/// x is the column, y the row, and z the red flag read from an "m" line; HasRedMummy treats z
	/// == 1 as red.
	/// </summary>
	List<Vector3Int> _mummyCoords = new List<Vector3Int>();
	/// <summary>
	/// Filled from the "r" line, with each number cast straight to a Direction.
	/// </summary>
	List<Direction> _resultDirs = new List<Direction>();

	// Use this for initialization
	private void Awake()
	{
	}

	void Start()
	{
	}

	public int Rows
	{
		get { return _rows; }
	}

	public int Cols
	{
		get { return _cols; }
	}

	public float CellScale
	{
		get { return _cellScale; }
	}

	public Vector2Int StartExplorerCoords
	{
		get{ return _startExplorerCoords; }
	}

	public Vector2Int InitExplorerCoords
	{
		get { return _explorerCoords; }
	}

	public List<Vector3Int> InitMummyCoords
	{
		get { return _mummyCoords; }
	}

	public List<Direction> ResultDirs
	{
		get { return _resultDirs; }
	}

	public void SetStartExplorer(int row, int col)
	{
		_startExplorerCoords.x = col;
		_startExplorerCoords.y = row;
	}

	public void Clear()
	{
		for (int i = 0; i < _cells.Count; i++)
		{
			Cell cell = _cells[i];
			Destroy(cell.gameObject);
		}
		for (int i = 0; i < _items.Count; i++)
		{
			Item item = _items[i];
			Destroy(item.gameObject);
		}


		_cells.Clear();
		_items.Clear();
		_mummyCoords.Clear();
		_resultDirs.Clear();
	}

	/// <summary>
	/// Returns null for coordinates outside the grid; for example, row 2, col 3 on an 8-column
	/// board gives index 19.
	/// </summary>
	public Cell GetCell(int row, int col)
	{
		if (row >= 0 && row < _rows && col >= 0 && col < _cols)
		{
			int index = row * _cols + col;
			return _cells[index];
		}
		return null;
	}

	/// <summary>
	/// Does not check bounds. The Vector2 becomes a Vector3 with z = 0 on return.
	/// </summary>
	public Vector3 GetCellCenter(int row, int col)
	{
		Vector2 pos = Cell.GetCellPosition(row, col, _cellSize) + _cellSize * 0.5f;
		pos.x += transform.position.x;
		pos.y += transform.position.y;
		return pos;
	}


	/// <summary>
	/// Each cell stores only its right and top walls, so a rightward move checks the current cell's
	/// WallRight.
	/// </summary>
	public bool CanMoveRight(int row, int col)
	{
		if (col >= _cols-1)
		{
			return false;
		}

		int index = row * _cols + col;
		int types = _cells[index].Types;

		bool canPass = true;
		canPass &= (types & (int)ItemType.WallRight) == 0;
		return canPass;
	}

	/// <summary>
	/// A leftward move checks the left neighbour's WallRight, since that wall is the shared edge.
	/// </summary>
	public bool CanMoveLeft(int row, int col)
	{
		if (col <= 0)
		{
			return false;
		}

		int index2 = row * _cols + (col - 1);
		int types2 = _cells[index2].Types;

		bool canPass = true;
		canPass &= (types2 & (int)ItemType.WallRight) == 0;
		return canPass;
	}

	/// <summary>
	/// Row numbers grow upward, so up is blocked on the last row. BitFence blocks only vertical
	/// moves.
	/// </summary>
	public bool CanMoveUp(int row, int col)
	{
		if (row >= _rows-1)
		{
			return false;
		}

		int index = row * _cols + col;
		int types = _cells[index].Types;

		bool canPass = true;
		canPass &= (types & (int)ItemType.WallTop) == 0;
		canPass &= (types & (int)ItemType.BitFence) == 0;
		return canPass;
	}

	/// <summary>
	/// Checks the cell below for WallTop and BitFence, because that is the edge crossed.
	/// </summary>
	public bool CanMoveDown(int row, int col)
	{
		if (row <= 0)
		{
			return false;
		}

		int index2 = (row - 1) * _cols + col;
		int types2 = _cells[index2].Types;

		bool canPass = true;
		canPass &= (types2 & (int)ItemType.WallTop) == 0;
		canPass &= (types2 & (int)ItemType.BitFence) == 0;
		return canPass;
	}

	/// <summary>
	/// Any value other than the four directions, such as standing, always counts as passable.
	/// </summary>
	public bool CanMove(int row, int col, Direction direction)
	{
		if (direction == Direction.Up)
		{
			return CanMoveUp(row, col);
		}
		if (direction == Direction.Right)
		{
			return CanMoveRight(row, col);
		}
		if (direction == Direction.Down)
		{
			return CanMoveDown(row, col);
		}
		if (direction == Direction.Left)
		{
			return CanMoveLeft(row, col);
		}

		return true;
	}

	/// <summary>
	/// True on the outer ring; on an 8×8 board, that is row 0 or 7, or column 0 or 7.
	/// </summary>
	public bool IsOnStair(int row, int col)
	{
		return row == 0 || col == 0 || row == _rows - 1 || col == _cols - 1;
	}

	public bool HasItem(ItemType itemType)
	{
		for (int i = 0; i < _items.Count; i++)
		{
			if (_items[i].Type == itemType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the children of the items parent rather than _items, so results come in hierarchy
	/// order.
	/// </summary>
	public List<Item> GetItems(ItemType itemType)
	{
		List<Item> items = new List<Item>();

		for (int i = 0; i < _itemsParent.childCount; i++)
		{
			Transform child = _itemsParent.GetChild(i);
			Item item = child.GetComponent<Item>();

			if (item.Type == itemType)
			{
				items.Add(item);
			}
		}
		return items;
	}

	public bool HasRedMummy()
	{
		for (int i = 0; i < _mummyCoords.Count; i++)
		{
			if (_mummyCoords[i].z == 1)
				return true;
		}
		return false;
	}

	public void LoadMap(TextAsset mapAsset)
	{
		int[] types = null;
		int[] keys = null;

		LoadMapData(mapAsset, out types, out keys);
		LoadCells(types, keys);
		SortItems();
	}

	/// <summary>
	/// Header line: rows, cols, key count. Then come rows lines of comma-separated cell types, top
	/// row first, followed by tagged lines: k row,col,gateRow,gateCol; e row,col; m row,col,red; s
	/// row,col; r dirs.
	/// </summary>
	void LoadMapData(TextAsset mapData, out int[] types, out int[] keys)
	{

        System.IO.StreamReader file = new System.IO.StreamReader(new System.IO.MemoryStream(mapData.bytes));

		string line = null;
		line = file.ReadLine();

		string[] args = line.Split(',');
		int len = 0;

		_rows = int.Parse(args[0]);
		_cols = int.Parse(args[1]);
		len = int.Parse(args[2]);

		types = new int[_rows * _cols];
		// Each "k" line fills four slots, so the header count must cover every k line. Unused
		// slots stay zero and are read later as a pair at cell 0,0.
		keys = new int[len * 4];


		// Any other row count keeps the previous cell size and board position.
		if (_rows == 8)
		{
			_cellSize = _cellSize8;
			transform.position = _boardPos8;
		}
		else if (_rows == 10)
		{
			_cellSize = _cellSize10;
			transform.position = _boardPos10;
		}
		else if (_rows == 12)
		{
			_cellSize = _cellSize12;
			transform.position = _boardPos12;
		}
		_cellScale = _cellSize.x / _cellSize8.x;


		// The file lists the top row first, so r counts down to store it at the highest index.
		for (int r = _rows - 1; r >= 0; r--)
		{
			line = file.ReadLine();
			args = line.Split(',');
			for (int c = 0; c < _cols; c++)
			{
				int type = int.Parse(args[c]);

				types[r * _cols + c] = type;
			}
		}

		int keyIndex = 0;
		while ((line = file.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines are skipped, and a line with an unknown tag is ignored.
			if (line.Length == 0)
				continue;

			args = line.Split(',');

			if (args[0] == "k")
			{
				int row = int.Parse(args[1]);
				int col = int.Parse(args[2]);
				int gatrow = int.Parse(args[3]);
				int gatcol = int.Parse(args[4]);

				keys[keyIndex++] = row;
				keys[keyIndex++] = col;
				keys[keyIndex++] = gatrow;
				keys[keyIndex++] = gatcol;
			}
			else if (args[0] == "e")
			{
				int row = int.Parse(args[1]);
				int col = int.Parse(args[2]);
				_explorerCoords.x = col;
				_explorerCoords.y = row;
			}
			else if (args[0] == "m")
			{
				int row = int.Parse(args[1]);
				int col = int.Parse(args[2]);
				int red = int.Parse(args[3]);



				Vector3Int mummy = new Vector3Int(col, row, red);
				_mummyCoords.Add(mummy);
			}
			else if (args[0] == "s")
			{
				int row = int.Parse(args[1]);
				int col = int.Parse(args[2]);
				_startExplorerCoords.x = col;
				_startExplorerCoords.y = row;
			}
			else if (args[0] == "r")
			{
				for (int i = 1; i < args.Length; i++)
				{
					int eval = int.Parse(args[i]);
					Direction dir = (Direction)eval;
					_resultDirs.Add(dir);
				}
			}
		}
	}

	/// <summary>
	/// Cells are created in row-major order from row 0, so their list order matches the index
	/// GetCell uses.
	/// </summary>
	void LoadCells(int[] types, int[] keys)
	{
		for (int r = 0; r < _rows; r++)
		{
			for (int c = 0; c < _cols; c++)
			{
				int index = r * _cols + c;


				int type = types[index];

				float x = c * _cellSize.x;
				float y = r * _cellSize.y;
				// Higher rows get a slightly larger z.
				float z = 10.0f + r * 0.01f;

				// create cell
				{
					GameObject cellObj = Instantiate(_cellRef);
					cellObj.transform.position = new Vector3(x, y, z);
					// Passing false keeps the values set above as local coordinates under the
					// cells parent.
					cellObj.transform.SetParent(_cellsParent, false);
					cellObj.name = "Cell " + index;

					Cell cellSc = cellObj.GetComponent<Cell>();
					cellSc.SetItemParent(_itemsParent);
					cellSc.SetCell(r, c, type);
					cellSc.SetCellSize(_cellSize, _cellScale);

					// 셀 타입 <-> 아이템 타입
					List<int> itemTypes = cellSc.DetachTypes(type);
					foreach (int itemType in itemTypes)
					{
						Item item = cellSc.AddItem(itemType);

						_items.Add(item);
					}

					_cells.Add(cellSc);
				}
			}
		}

		// Keys are linked only after every cell exists, because a gate can come later in the order
		// than its key.
		int len = keys.Length / 4;
		for (int i = 0; i < len; i++)
		{
			int row = keys[i * 4];
			int col = keys[i * 4 + 1];
			int gatrow = keys[i * 4 + 2];
			int gatcol = keys[i * 4 + 3];

			Cell cell = GetCell(row, col);
			Cell gate = GetCell(gatrow, gatcol);

			cell.SetRelTargetCell(gate);
		}
	}

	/// <summary>
	/// Gives every item a z from its row, column and type, so walls, keys and other items on nearby
	/// cells layer in a fixed order.
	/// </summary>
	void SortItems()
	{
		List<Item> list = new List<Item>();
		for (int i = 0; i < _itemsParent.childCount; i++)
		{
			Transform child = _itemsParent.GetChild(i);
			Item item = child.GetComponent<Item>();

			list.Add(item);
		}

		list.Sort((Item a, Item b) => {
			if (a.Row != b.Row)
			{
				return a.Row.CompareTo(b.Row);
			}
			else
			{
				return a.Col.CompareTo(b.Col);
			}
		});

		for (int i = 0; i < list.Count; i++)
		{
			Item item = list[i];

			int row = item.Row;
			int col = item.Col;
			ItemType type = item.Type;

			Vector3 pos = item.transform.position;
			// Example: a WallTop at row 2, col 1 gets 10 + 0.02 + 0.005 + 0.005 = 10.03. The
			// column term goes negative for columns past 6.
			pos.z = 10.0f + row * 0.01f + (6 - col) * 0.001f +
				(type == ItemType.WallTop ? 0.005f : 0.0f) +
				(type == ItemType.Key ? -0.001f : 0.0f);
			item.transform.position = pos;
		}
	}
}
