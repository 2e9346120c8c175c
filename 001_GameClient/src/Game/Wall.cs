/*
 * Holds one placement surface of a room (front wall, right wall, floor or a table top) as a grid
 * of cells, and places decoration trims on it. Init builds a grid-to-position matrix from two
 * marker transforms, collects the grid cells into girdsMap, then loads the stored trims, marks
 * their cells as occupied and registers their 3D volume with the Room. FindNearGrid,
 * GetTrimLocalPos and CanPutIntoGrid map between positions and cells and test free space.
 * SetOccupy and CancelOccupy keep the cell bits and the room's collision data in step. The
 * StarDesign variants do the same but read wall info from the design module.
 */
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using XPlugin.Update;

namespace Game
{
	public class Wall : MonoBehaviour
	{
		public int WallID;

		public int WallSortingOrder;

		public WallType wallType;

		public WallInfo curWallInfo;

		[HideInInspector]
		public Room _Room;

		[HideInInspector]
		public DecoratePos curDecoratePos;

		public Vector3 TablePlace;

		public HomeLineLR[] Lines;

		public HomeGridRoot girdRoot;

		public Transform TrimRoot;

		public List<Trim> WallTrimList;

		public Transform transX1;

		public Transform transY1;

		public Vector2 UnitVectorX;

		public Vector2 UnitVectorY;

		/// <summary>
		/// Maps a grid coordinate to an offset from the wall origin using the two unit vectors as
		/// axes. Its inverse does the reverse.
		/// </summary>
		public Matrix2x2 Matrix_GridIndex2LocalPos;

		public Matrix2x2 Matrix_LocalPos2GridIndex;

		/// <summary>
		/// Indexed [y][x]. A cell with no HomeGrid stays null and counts as cut out: nothing may be
		/// placed there.
		/// </summary>
		public HomeGrid[][] girdsMap;

		private int sizeX;

		private int sizeY;

		private bool isInDecorateState;

		protected IHomeStarDesignModule module => Client.Ins.HomeDesign;

		public void Init(Room room, int sizeX, int sizeY)
		{
			_Room = room;
			if (wallType != WallType.Table)
			{
				curWallInfo = Client.Ins.Home.GetWallInfo(WallID);
			}
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			isInDecorateState = false;
			HomeLineLR[] lines = Lines;
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i].gameObject.SetActive(value: false);
			}
			// One grid step along each axis is the offset of the marker transforms from the wall
			// origin. A skewed (isometric) wall therefore gets a skewed matrix.
			UnitVectorX = transX1.position - base.transform.position;
			UnitVectorY = transY1.position - base.transform.position;
			Matrix_GridIndex2LocalPos = new Matrix2x2(UnitVectorX, UnitVectorY);
			Matrix_LocalPos2GridIndex = Matrix_GridIndex2LocalPos.Inverse();
			_ = room.RoomID;
			girdsMap = new HomeGrid[sizeY][];
			for (int j = 0; j < sizeY; j++)
			{
				girdsMap[j] = new HomeGrid[sizeX];
			}
			HomeGridLine[] gridLineArr = girdRoot.gridLineArr;
			for (int k = 0; k < gridLineArr.Length; k++)
			{
				for (int l = 0; l < gridLineArr[k].transform.childCount; l++)
				{
					HomeGrid component = gridLineArr[k].transform.GetChild(l).GetComponent<HomeGrid>();
					if (component.PosY >= girdsMap.Length || component.PosX >= girdsMap[component.PosY].Length)
					{
						Debug.LogError("坐标溢出：" + component.gameObject.name);
					}
					// Only the first HomeGrid claiming a coordinate is kept. Its occupancy is
					// reset because placed trims set it again in LoadTrims.
					if (girdsMap[component.PosY][component.PosX] == null)
					{
						girdsMap[component.PosY][component.PosX] = component;
						girdsMap[component.PosY][component.PosX].IsOccupy = 0;
					}
					else
					{
						Debug.LogError("坐标重复" + girdsMap[component.PosY][component.PosX].gameObject.name + "---" + component.gameObject.name);
					}
				}
			}
			LoadTrims();
		}

		/// <summary>
		/// curDecoratePos must be set before Init, because LoadTrims reads it for table surfaces.
		/// </summary>
		public void Init(Room room, int sizeX, int sizeY, DecoratePos decoratePos)
		{
			curDecoratePos = decoratePos;
			Init(room, sizeX, sizeY);
		}

		public void LoadTrims()
		{
			WallTrimList = new List<Trim>();
			if (wallType != WallType.Table)
			{
				// Front and right walls use TrimWall prefabs and the floor uses TrimFloor prefabs,
				// chosen by footprint, for example "Trim/TrimWall2_1". Any other wall type loads
				// nothing here.
				foreach (TrimInfo decorateTrim in curWallInfo.TrimInfoList)
				{
					TrimData trimData = Client.Ins.Home.GetTrimData(decorateTrim.TrimID);
					if (wallType == WallType.WallFront || wallType == WallType.WallRight)
					{
						GameObject obj = Object.Instantiate(global::XPlugin.Update.UResources.Load<GameObject>(string.Concat("Trim/TrimWall", trimData.SizeX, "_", trimData.SizeY)), TrimRoot);
						Trim component = obj.GetComponent<Trim>();
						component.transform.localPosition = GetTrimLocalPos(decorateTrim.PosX, decorateTrim.PosY, trimData, decorateTrim.IsRotate);
						SetOccupy(decorateTrim.PosX, decorateTrim.PosY, trimData, decorateTrim.IsRotate);
						component.InitTrimOnWall(decorateTrim, this);
						WallTrimList.Add(component);
					}
					else if (wallType == WallType.Floor)
					{
						GameObject obj2 = Object.Instantiate(global::XPlugin.Update.UResources.Load<GameObject>(string.Concat("Trim/TrimFloor", trimData.SizeX, "_", trimData.SizeY)), TrimRoot);
						Trim component2 = obj2.GetComponent<Trim>();
						component2.transform.localPosition = GetTrimLocalPos(decorateTrim.PosX, decorateTrim.PosY, trimData, decorateTrim.IsRotate);
						SetOccupy(decorateTrim.PosX, decorateTrim.PosY, trimData, decorateTrim.IsRotate);
						component2.InitTrimOnWall(decorateTrim, this);
						WallTrimList.Add(component2);
					}
				}
				return;
			}
			// Table surfaces take their trims from the decorate position rather than from wall
			// info, and always use floor prefabs.
			foreach (TrimInfo trimInfo in curDecoratePos.curDecoratePosInfo.TrimInfoList)
			{
				TrimData trimData2 = Client.Ins.Home.GetTrimData(trimInfo.TrimID);
				GameObject obj3 = Object.Instantiate(global::XPlugin.Update.UResources.Load<GameObject>(string.Concat("Trim/TrimFloor", trimData2.SizeX, "_", trimData2.SizeY)), TrimRoot);
				Trim component3 = obj3.GetComponent<Trim>();
				component3.transform.localPosition = GetTrimLocalPos(trimInfo.PosX, trimInfo.PosY, trimData2, trimInfo.IsRotate);
				SetOccupy(trimInfo.PosX, trimInfo.PosY, trimData2, trimInfo.IsRotate);
				component3.InitTrimOnWall(trimInfo, this);
				WallTrimList.Add(component3);
			}
		}

		public void ReloadWall()
		{
			if (wallType != WallType.Table)
			{
				curWallInfo = Client.Ins.Home.GetWallInfo(WallID);
			}
			for (int i = 0; i < sizeY; i++)
			{
				for (int j = 0; j < sizeX; j++)
				{
					if (girdsMap[i][j] != null)
					{
						girdsMap[i][j].IsOccupy = 0;
					}
				}
			}
			// Walks backwards so removing children does not shift the indices still to be visited.
			// Unity's Destroy takes effect later in the frame.
			for (int num = TrimRoot.childCount - 1; num >= 0; num--)
			{
				Object.Destroy(TrimRoot.GetChild(num).gameObject);
			}
			LoadTrims();
		}

		public void EnterDecorateState()
		{
			// The flag makes repeated enter or exit calls no-ops, so the lines and buttons are not
			// toggled twice.
			if (!isInDecorateState)
			{
				isInDecorateState = true;
				HomeLineLR[] lines = Lines;
				for (int i = 0; i < lines.Length; i++)
				{
					lines[i].gameObject.SetActive(value: true);
				}
				RefreshTrimBtnDecorateState();
			}
		}

		public void ExitDecorateState()
		{
			if (isInDecorateState)
			{
				isInDecorateState = false;
				HomeLineLR[] lines = Lines;
				for (int i = 0; i < lines.Length; i++)
				{
					lines[i].gameObject.SetActive(value: false);
				}
				RefreshTrimBtnDecorateState();
			}
		}

		public void RefreshTrimBtnDecorateState()
		{
			foreach (Trim wallTrim in WallTrimList)
			{
				wallTrim.SetBtnDecorateState(isInDecorateState);
			}
		}

		/// <summary>
		/// Hides every trim button without changing isInDecorateState, so a later
		/// RefreshTrimBtnDecorateState restores them.
		/// </summary>
		public void HideTrimBtnDecorate()
		{
			foreach (Trim wallTrim in WallTrimList)
			{
				wallTrim.SetBtnDecorateState(isShow: false);
			}
		}

		/// <summary>
		/// Converts a world position into the lowest-corner cell at which a trim centred there
		/// would sit, clamped inside the grid. For an unrotated 2x1 trim, grid coordinate (3.4,
		/// 2.2) minus the half-size offset (0.5, 0) gives (2.9, 2.2), which rounds to (3, 2). With
		/// sizeX 4, 3+2 exceeds 4, so x is clamped to 2. System.Math.Round rounds halves to even.
		/// </summary>
		public Vector2 FindNearGrid(Vector3 curPos, TrimData targetTrim, bool isRotate)
		{
			Vector2 vector = curPos - base.transform.position;
			Vector2 vector2 = Matrix_LocalPos2GridIndex.Multiple(vector);
			int num = (isRotate ? targetTrim.SizeY : targetTrim.SizeX);
			int num2 = (isRotate ? targetTrim.SizeX : targetTrim.SizeY);
			Vector2 vector3 = vector2 - new Vector2((float)(num / 2.0 - 0.5), (float)(num2 / 2.0 - 0.5));
			int num3 = (int)System.Math.Round(vector3.x);
			int num4 = (int)System.Math.Round(vector3.y);
			if (num3 + num > sizeX)
			{
				num3 = sizeX - num;
			}
			if (num3 < 0)
			{
				num3 = 0;
			}
			if (num4 + num2 > sizeY)
			{
				num4 = sizeY - num2;
			}
			if (num4 < 0)
			{
				num4 = 0;
			}
			return new Vector2(num3, num4);
		}

		public Vector2 GetTrimLocalPos(int posX_Min, int posY_Min, TrimData targetTrim, bool isRotate)
		{
			// Returns the centre of the footprint, not its corner. Minimum cell (2,3) with an
			// unrotated 2x1 trim gives (2.5, 3), which the matrix then turns into a position
			// offset.
			Vector2 uv = ((!isRotate) ? new Vector2(posX_Min + targetTrim.SizeX / 2f - 0.5f, posY_Min + targetTrim.SizeY / 2f - 0.5f) : new Vector2(posX_Min + targetTrim.SizeY / 2f - 0.5f, posY_Min + targetTrim.SizeX / 2f - 0.5f));
			return Matrix_GridIndex2LocalPos.Multiple(uv);
		}

		public int GetGridSortingOrder(int posX, int posY)
		{
			// Row-major ordering, so later rows draw over earlier ones. With sizeX 5, cell (2,3)
			// gives WallSortingOrder + 17.
			return WallSortingOrder + posY * sizeX + posX;
		}

		/// <summary>
		/// Updates the scene list and the stored wall or decorate-position data together. Grid and
		/// room occupancy are left to SetOccupy.
		/// </summary>
		public void AddTrim(Trim curTrim)
		{
			WallTrimList.Add(curTrim);
			if (wallType != WallType.Table)
			{
				curWallInfo.AddTrim(curTrim.curTrimInfo);
			}
			else
			{
				curDecoratePos.curDecoratePosInfo.AddTrim(curTrim.curTrimInfo);
			}
		}

		public void RemoveTrim(Trim curTrim)
		{
			WallTrimList.Remove(curTrim);
			if (wallType != WallType.Table)
			{
				curWallInfo.RemoveTrim(curTrim.curTrimInfo);
			}
			else
			{
				curDecoratePos.curDecoratePosInfo.RemoveTrim(curTrim.curTrimInfo);
			}
		}

		/// <summary>
		/// A fractional part above 0.01 in TablePlace.x or y means the table straddles two room
		/// cells on that axis. This yields 1, 2 or 4 offsets. For example, (3.5, 2) gives (3,2) and
		/// (4,2).
		/// </summary>
		public List<MyPos> GetTableOffsetPosList()
		{
			int num = (int)TablePlace.x;
			int num2 = (int)TablePlace.y;
			bool flag = TablePlace.x - num > 0.01f;
			bool flag2 = TablePlace.y - num2 > 0.01f;
			List<MyPos> list = new List<MyPos>();
			list.Add(new MyPos(num, num2));
			if (flag)
			{
				list.Add(new MyPos(num + 1, num2));
			}
			if (flag2)
			{
				list.Add(new MyPos(num, num2 + 1));
			}
			if (flag && flag2)
			{
				list.Add(new MyPos(num + 1, num2 + 1));
			}
			return list;
		}

		/// <summary>
		/// A fractional height puts the table top between two levels, so callers reserve one extra
		/// level.
		/// </summary>
		public bool IsTableMiddleZ()
		{
			int num = (int)TablePlace.z;
			return TablePlace.z - num > 0.01f;
		}

		public void SetOccupy(int posX_Min, int posY_Min, TrimData targetTrim, bool isRotate)
		{
			// num is the vertical extent and num2 the horizontal one. Rotation swaps them,
			// matching GetTrimLocalPos and FindNearGrid.
			int num = (isRotate ? targetTrim.SizeX : targetTrim.SizeY);
			int num2 = (isRotate ? targetTrim.SizeY : targetTrim.SizeX);
			for (int i = posY_Min; i < posY_Min + num; i++)
			{
				for (int j = posX_Min; j < posX_Min + num2; j++)
				{
					if (i >= girdsMap.Length || j >= girdsMap[i].Length)
					{
						Debug.LogWarning("格子超出坐标范围");
					}
					else if (girdsMap[i][j] == null)
					{
						Debug.LogWarning("格子已被挖掉");
					}
					else
					{
						// IsOccupy is a bit mask. Bit 1 marks a flat (height 0) floor trim and bit
						// 2 marks anything with height. A rug and a table can therefore share a
						// floor cell.
						if (wallType == WallType.Floor && targetTrim.Height == 0)
						{
							girdsMap[i][j].IsOccupy |= 1;
						}
						else
						{
							girdsMap[i][j].IsOccupy |= 2;
						}
						if (wallType == WallType.Table)
						{
							int num3 = (int)TablePlace.z;
							int num4 = targetTrim.Height;
							if (IsTableMiddleZ())
							{
								num4++;
							}
							List<MyPos> tableOffsetPosList = GetTableOffsetPosList();
							for (int k = 0; k < num4; k++)
							{
								foreach (MyPos item in tableOffsetPosList)
								{
									// Table trims claim room space starting at the table's own
									// height, repeated over every room cell the table straddles.
									// They use the TrimTable layer and then skip the per-wall
									// mapping below.
									_Room.SetAreaOccupy(j + item.x, k + num3, i + item.y, HomeCollisionLayer.TrimTable);
								}
							}
							continue;
						}
						for (int l = 0; l < targetTrim.Height; l++)
						{
							// The argument order maps wall axes to room axes. Floor passes (x,
							// height, y), the front wall (height, x, y) and the right wall (y, x,
							// height).
							switch (wallType)
							{
							case WallType.Floor:
								_Room.SetAreaOccupy(j, l, i, HomeCollisionLayer.TrimDefault);
								break;
							case WallType.WallFront:
								_Room.SetAreaOccupy(l, j, i, HomeCollisionLayer.TrimDefault);
								break;
							case WallType.WallRight:
								_Room.SetAreaOccupy(i, j, l, HomeCollisionLayer.TrimDefault);
								break;
							}
						}
					}
				}
			}
		}

		public void CancelOccupy(int posX_Min, int posY_Min, TrimData targetTrim, bool isRotate)
		{
			int num = (isRotate ? targetTrim.SizeX : targetTrim.SizeY);
			int num2 = (isRotate ? targetTrim.SizeY : targetTrim.SizeX);
			for (int i = posY_Min; i < posY_Min + num; i++)
			{
				for (int j = posX_Min; j < posX_Min + num2; j++)
				{
					if (i >= girdsMap.Length || j >= girdsMap[i].Length)
					{
						Debug.LogWarning("格子超出坐标范围");
					}
					else if (girdsMap[i][j] == null)
					{
						Debug.LogWarning("格子已被挖掉");
					}
					else
					{
						if (wallType == WallType.Floor && targetTrim.Height == 0)
						{
							// -2 is ~1 and -3 is ~2, so each line clears only the bit its matching
							// SetOccupy set and keeps the other layer.
							girdsMap[i][j].IsOccupy &= -2;
						}
						else
						{
							girdsMap[i][j].IsOccupy &= -3;
						}
						if (wallType == WallType.Table)
						{
							int num3 = (int)TablePlace.z;
							int num4 = targetTrim.Height;
							if (IsTableMiddleZ())
							{
								num4++;
							}
							List<MyPos> tableOffsetPosList = GetTableOffsetPosList();
							for (int k = 0; k < num4; k++)
							{
								foreach (MyPos item in tableOffsetPosList)
								{
									_Room.CancelAreaOccupy(j + item.x, k + num3, i + item.y, HomeCollisionLayer.TrimTable);
								}
							}
							continue;
						}
						for (int l = 0; l < targetTrim.Height; l++)
						{
							switch (wallType)
							{
							case WallType.Floor:
								_Room.CancelAreaOccupy(j, l, i, HomeCollisionLayer.TrimDefault);
								break;
							case WallType.WallFront:
								_Room.CancelAreaOccupy(l, j, i, HomeCollisionLayer.TrimDefault);
								break;
							case WallType.WallRight:
								_Room.CancelAreaOccupy(i, j, l, HomeCollisionLayer.TrimDefault);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks one cell. It fails if the cell is out of range or cut out, if the matching
		/// occupancy bit is already set, or if any room volume from level 0 up to height (offset
		/// and widened for tables) collides on that layer.
		/// </summary>
		public bool CanPutIntoGrid(int posX, int posY, int height)
		{
			if (posY >= girdsMap.Length || posX >= girdsMap[posY].Length)
			{
				Debug.LogWarning("格子超出坐标范围");
				return false;
			}
			if (girdsMap[posY][posX] == null)
			{
				return false;
			}
			if (wallType == WallType.Floor && height == 0)
			{
				if ((girdsMap[posY][posX].IsOccupy & 1) != 0)
				{
					return false;
				}
			}
			else if ((girdsMap[posY][posX].IsOccupy & 2) != 0)
			{
				return false;
			}
			if (wallType == WallType.Table)
			{
				int num = (int)TablePlace.z;
				int num2 = height;
				if (IsTableMiddleZ())
				{
					num2++;
				}
				List<MyPos> tableOffsetPosList = GetTableOffsetPosList();
				int canCollisionData = Singleton<HomeManager>.Ins.GetCanCollisionData(HomeCollisionLayer.TrimTable);
				for (int i = 0; i < num2; i++)
				{
					foreach (MyPos item in tableOffsetPosList)
					{
						if (_Room.CheckCollision(posX + item.x, i + num, posY + item.y, canCollisionData))
						{
							return false;
						}
					}
				}
			}
			else
			{
				switch (wallType)
				{
				case WallType.Floor:
				{
					int canCollisionData = Singleton<HomeManager>.Ins.GetCanCollisionData(HomeCollisionLayer.TrimDefault);
					for (int l = 0; l < height; l++)
					{
						if (_Room.CheckCollision(posX, l, posY, canCollisionData))
						{
							return false;
						}
					}
					break;
				}
				case WallType.WallFront:
				{
					int canCollisionData = Singleton<HomeManager>.Ins.GetCanCollisionData(HomeCollisionLayer.TrimDefault);
					for (int k = 0; k < height; k++)
					{
						if (_Room.CheckCollision(k, posX, posY, canCollisionData))
						{
							return false;
						}
					}
					break;
				}
				case WallType.WallRight:
				{
					int canCollisionData = Singleton<HomeManager>.Ins.GetCanCollisionData(HomeCollisionLayer.TrimDefault);
					for (int j = 0; j < height; j++)
					{
						if (_Room.CheckCollision(posY, posX, j, canCollisionData))
						{
							return false;
						}
					}
					break;
				}
				}
			}
			return true;
		}

		/// <summary>
		/// Same setup as Init, except that wall info comes from the design module instead of the
		/// home data. Trim data still comes from the home data in LoadTrims.
		/// </summary>
		public void InitStarDesign(Room room, int sizeX, int sizeY)
		{
			_Room = room;
			if (wallType != WallType.Table)
			{
				curWallInfo = module.GetWallInfo(WallID);
			}
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			isInDecorateState = false;
			HomeLineLR[] lines = Lines;
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i].gameObject.SetActive(value: false);
			}
			UnitVectorX = transX1.position - base.transform.position;
			UnitVectorY = transY1.position - base.transform.position;
			Matrix_GridIndex2LocalPos = new Matrix2x2(UnitVectorX, UnitVectorY);
			Matrix_LocalPos2GridIndex = Matrix_GridIndex2LocalPos.Inverse();
			girdsMap = new HomeGrid[sizeY][];
			for (int j = 0; j < sizeY; j++)
			{
				girdsMap[j] = new HomeGrid[sizeX];
			}
			HomeGridLine[] gridLineArr = girdRoot.gridLineArr;
			for (int k = 0; k < gridLineArr.Length; k++)
			{
				for (int l = 0; l < gridLineArr[k].transform.childCount; l++)
				{
					HomeGrid component = gridLineArr[k].transform.GetChild(l).GetComponent<HomeGrid>();
					if (component.PosY >= girdsMap.Length || component.PosX >= girdsMap[component.PosY].Length)
					{
						Debug.LogError("坐标溢出：" + component.gameObject.name);
					}
					if (girdsMap[component.PosY][component.PosX] == null)
					{
						girdsMap[component.PosY][component.PosX] = component;
						girdsMap[component.PosY][component.PosX].IsOccupy = 0;
					}
					else
					{
						Debug.LogError("坐标重复" + girdsMap[component.PosY][component.PosX].gameObject.name + "---" + component.gameObject.name);
					}
				}
			}
			LoadTrims();
		}

		/// <summary>
		/// Design-module counterpart of ReloadWall: it resets the cell bits, destroys the spawned
		/// trims and loads them again from the module's wall info.
		/// </summary>
		public void ReloadStarWall()
		{
			if (wallType != WallType.Table)
			{
				curWallInfo = module.GetWallInfo(WallID);
			}
			for (int i = 0; i < sizeY; i++)
			{
				for (int j = 0; j < sizeX; j++)
				{
					if (girdsMap[i][j] != null)
					{
						girdsMap[i][j].IsOccupy = 0;
					}
				}
			}
			for (int num = TrimRoot.childCount - 1; num >= 0; num--)
			{
				Object.Destroy(TrimRoot.GetChild(num).gameObject);
			}
			LoadTrims();
		}
	}
}
