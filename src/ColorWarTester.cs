/*
 * Simulates six colors competing for tiles on a TilesManager grid whose tiles touch through six
 * axial hex offsets. BuildWarArea whitens the board and seeds each color at its ColorOrigin. It
 * then grows the colors outward in round-robin turns and queues tiles it could not place in
 * MissTile. The pushTilesV3 coroutine drains that queue by claiming white neighbours or stealing
 * enemy tiles, and each victim color goes back onto the queue. While playing, Update fires
 * SimulateWar and Tick, which turn random match results into freed tiles and new MissTile entries;
 * ColorsArea, FreeTiles and MissTile are created by BuildWarArea and shared by all these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zlib;
using UnityEngine;

/// <summary>
/// Update also runs in the editor, so the reset, RandomColors, Rebuild and GetContinue flags act as
/// inspector buttons that fire on the next editor update.
/// </summary>
[ExecuteInEditMode]
public class ColorWarTester : MonoBehaviour
{
	public TilesManager Manager;
	public TilesManager ManagerCopy;
	public TilesManager ManagerSave;
	/// <summary>
	/// Queue of color indices each owed one tile; pushTilesV3 serves index 0 first, and a color
	/// that loses a tile to a steal is appended at the back.
	/// </summary>
	private List<Int32> MissTile;
	/// <summary>
	/// Target tile count per color, indexed 0 to 5 like Colors and ColorOrigin; FillGrid scales it
	/// by FillingPercent and UpgradeBoard adds the pending deltas to it.
	/// </summary>
	public List<Int32> colorDomination;
	public List<Color> Colors;
	public int LoopsCount = 2;
	public Vector2 MapCenter;
	List<Vector2> neighbourhood;
	/// <summary>
	/// One list per color of the tiles it currently holds, seeded with its origin tile; callers
	/// scan these lists from the end, so the newest tiles are tried first.
	/// </summary>
	List<List<TileParameter>> ColorsArea;
	/// <summary>
	/// Tiles not yet given to any color during filling; GetNearestClearCell only picks tiles still
	/// listed here.
	/// </summary>
	List<TileParameter> FreeTiles;
	/// <summary>
	/// Tiles stolen during the current push run, weighted 10 by findStealableTile; cleared at the
	/// start of each push and in UpgradeBoard.
	/// </summary>
	List<TileParameter> AlreadyTokenTiles;
	/// <summary>
	/// Seed position of each color; tiles on these positions are skipped by FindTileToFreed and by
	/// findStealableTile.
	/// </summary>
	public List<Vector2> ColorOrigin;
	public bool reset;
	public bool RandomColors;
	public bool Rebuild;
	/// <summary>
	/// Share of colorDomination that FillGrid tries to place, clamped to 0..100 in BuildWarArea.
	/// </summary>
	public int FillingPercent;
	/// <summary>
	/// Upper bound on the pushTilesV3 passes per run; each pass serves at most one MissTile entry.
	/// </summary>
	public int loopFreeTile = 6;
	public bool GetContinue;
	bool m_playing = false;
	/// <summary>
	/// Countdown to the next automatic tick; once below zero it stops counting until a finished
	/// push sets it back to 10 seconds.
	/// </summary>
	float PlayTimer = 1;
	/// <summary>
	/// Pending per-color gains (positive) or losses (negative) from simulated matches; null or
	/// cleared means the next ApplySimulation rebuilds it as zeros.
	/// </summary>
	List<int> colorDominationUpgrade = null;


	public void Start()
	{
		if (ManagerCopy!=null)
		{
			ManagerCopy.gameObject.SetActive(true);
		}
		ResetNeightbourhood();
		colorDomination = new List<Int32>();
		// The 18 per color set here is replaced at once by SetDefaultMap.
		for (int I = 0; I < 6; I++)
		{
			colorDomination.Add(18);
		}
		Colors = new List<Color>();
		for (int I=0; I < 6; I++ )
		{
			Colors.Add(ColorTool.GetColorFromIndex(I));
		}
		SetDefaultMap();
	}

	private void ResetNeightbourhood()
	{
		// Six axial offsets in rotation order, each adjacent to the next; UseForContinousForms
		// relies on this order to read neighbouring list entries as neighbouring cells.
		neighbourhood = new List<Vector2>();
		neighbourhood.Add(new Vector2(1,0));
		neighbourhood.Add(new Vector2(0,1));
		neighbourhood.Add(new Vector2(-1,1));
		neighbourhood.Add(new Vector2(-1,0));
		neighbourhood.Add(new Vector2(0,-1));
		neighbourhood.Add(new Vector2(1,-1));
	}

	public void FillWithRandomValue()
	{
		for(int I=0;I<6;I++)
			colorDomination[I] = 0;
		RandomColors = false;
		// Count-6 tiles are dealt to random colors, one tile fewer per color than the board for
		// the six origins; RandomColors is cleared so Update does not repeat this.
		for(int I=0;I<Manager.m_tiles.Count-6;I++)
			colorDomination[(int)(UnityEngine.Random.value* 6)]++;
		BuildWarArea();
	}

	public void SetDefaultMap()
	{
		for(int I=0;I<6;I++)
			colorDomination[I] = 0;
		RandomColors = false;
		// Round-robin split of Count-6 tiles; with 60 tiles each color gets 9.
		for(int I=0;I<Manager.m_tiles.Count-6;I++)
			colorDomination[I%6]++;
		BuildWarArea();
	}

	public void WinChange()
	{
		UIPopupList P = GameObject.Find("winPop").GetComponent<UIPopupList>();
		if (P != null)
			ChangeColorPopup(P);
	}


	public void LooseChange()
	{
		UIPopupList P = GameObject.Find("LoosePop").GetComponent<UIPopupList>();
		if (P != null)
			ChangeColorPopup(P);
	}

	/// <summary>
	/// A value that fails to parse leaves index 0, so the labels take color 0.
	/// </summary>
	private void ChangeColorPopup(UIPopupList popup)
	{
		int value = 0;
		int.TryParse(popup.value, out value);
		foreach (UILabel l in popup.GetComponentsInChildren<UILabel>())
			l.color = ColorTool.GetColorFromIndex(value);
	}

	public void SimulateMatch()
	{
		UIPopupList looseWidget = GameObject.Find("LoosePop").GetComponent<UIPopupList>();
		UIPopupList winWidget = GameObject.Find("winPop").GetComponent<UIPopupList>();
		int matchCount = 0;
		int looseIndex = 0;
		int winIndex = 0;
		// Match count, loser and winner come from popup texts; any that fails to parse stays 0.
		int.TryParse(GameObject.Find("MatchPop").GetComponent<UIPopupList>().value,out matchCount);
		int.TryParse(looseWidget.value,out looseIndex);
		int.TryParse(winWidget.value,out winIndex);
		ApplySimulation(winIndex, looseIndex,  matchCount);

	}

	private void SimulateWar()
	{
		for (int I = 0; I < 6; I++)
		{
			// Each color in turn wins against a random loser with a random count from 0 to 15;
			// when the loser is the winner itself the two updates cancel.
			int A = (int)(UnityEngine.Random.value * 6);
			int B = (int)(UnityEngine.Random.value * 15);
			ApplySimulation(I, A, B);
		}
	}

	public void SimulateWorldFilling()
	{
		BuildWarArea ();
		// Random permutation of the six color indices, redrawing until an unused one appears.
		List<int> Order = new List<int> ();
		for (int I=0; I < 6; I++)
		{
			int P = (int)(UnityEngine.Random.value*6);
			while (Order.Contains(P))
				P = (int)(UnityEngine.Random.value*6);
			Order.Add(P);
		}
		int X = 0;
		// The color at position i of the order loses up to 2*i tiles (0, 2, 4, 6, 8, 10); lost
		// tiles get alpha 0 and leave ColorsArea, and passing false lets interior tiles go too.
		for (int I=0; I < 6; I++)
		{
			for (int J =0; J < X *2; J++ )
			{
				TileParameter P = FindTileToFreed(Order[I], false);
				if (P == null)
					break;
				ColorsArea[Order[I]].Remove(P);
				P.m_color.a = 0;
			}
			X++;
		}
		RefreshManagers ();
	}

	private void ApplySimulation(int winIndex, int looseIndex,  int matchCount)
	{
		if (colorDominationUpgrade == null || colorDominationUpgrade.Count != colorDomination.Count)
		{
			colorDominationUpgrade = new List<int>();
			for (int I = 0; I < colorDomination.Count; I++)
			{
				colorDominationUpgrade.Add(0);
			}
		}
		// The loser gives no more than it holds after earlier pending changes: with domination 5
		// and pending -3, a count of 4 is cut to 2, so the loser gets -5 and the winner +2.
		matchCount = Mathf.Min(matchCount, colorDomination[looseIndex]+colorDominationUpgrade[looseIndex]);
		colorDominationUpgrade[looseIndex] -= matchCount;
		colorDominationUpgrade[winIndex] += matchCount;
	}

	public void Tick()
	{
		UpgradeBoard();
	}

	private void UpgradeBoard()
	{
		SaveManager();
		FreeTiles.Clear();
		AlreadyTokenTiles.Clear();
		// After Clear the list has zero entries, so this returns until a new simulation rebuilds
		// it.
		if (colorDominationUpgrade.Count != colorDomination.Count)
			return;
		for (int I=0; I < 6; I++)
		{
			int C = colorDominationUpgrade[I];
			// Gains become MissTile entries for the push; losses free that many tiles and turn
			// them white, stopping early if none qualifies, while colorDomination still takes the
			// full delta.
			if (C > 0)
			{
				for (int P=0; P < C; P++)
					MissTile.Add(I);
			}
			else
			{
				for (int J = C; J < 0; J++)
				{
					TileParameter T = FindTileToFreed(I);
					if (T == null)
						break;
					FreeTiles.Add(T);
					T.m_color = Color.white;
					ColorsArea[I].Remove(T);
				}
			}
			colorDomination[I]+= colorDominationUpgrade[I];
		}
		Manager.Refresh();
		colorDominationUpgrade.Clear();
		// Freed tiles show for 2 seconds before pushTilesV3 starts serving MissTile.
		StartCoroutine(WaitBeforPush(2));
	}

	/// <summary>
	/// Cost of a tile is its count of same-colored neighbours, or Int32.MaxValue if removing it
	/// would split them; the lowest cost wins, and ties keep the first found, which is the newest
	/// tile. Only tiles touching an existing tile of another index qualify unless
	/// NeedValidNeighbour is false; returns null when none qualifies.
	/// </summary>
	private TileParameter FindTileToFreed(int myColorIndex, bool NeedValidNeighbour = true)
	{
		TileParameter T = null;
		int MinPriority = 0;
		for (int I = ColorsArea[myColorIndex].Count-1; I > -1; I--)
		{
			TileParameter P = ColorsArea[myColorIndex][I];
			if (ColorOrigin.Contains(P.m_Position))
				continue;
			bool StaySame = false;
			bool EnemyInterface = false;
			int neightbourCount = 0;
			StaySame = UseForContinousForms(myColorIndex, P.m_Position, out neightbourCount);
			for (int J=0; J < neighbourhood.Count; J++)
			{
				Vector2 N = neighbourhood[J];
				TileParameter Neighbour = Manager.GetTileOnGrid(P.m_Position+N);
				int index = GetTileColorIndex(Neighbour);
				if (index != myColorIndex)
				{
					if (index != -2)
						EnemyInterface = true;
					else
						continue;
				}
				else
				{
				}
			}
			if (StaySame)
			{
				neightbourCount = Int32.MaxValue;
			}
			EnemyInterface = NeedValidNeighbour? EnemyInterface : true;
			if (EnemyInterface)
			{
				if (T == null || neightbourCount < MinPriority)
				{
					T =P;
					MinPriority = neightbourCount;
				}
			}
		}
		return T;
	}

	public void isUsedForContinousForm()
	{
		TileParameter t = Manager.m_selectedTile[0];
		int neighborCount = 0;
	}

	/// <summary>
	/// Outputs how many of the six neighbours have colorIndex and returns true when they form two
	/// or more separate runs, so taking the tile would cut them apart; fewer than two such
	/// neighbours gives false.
	/// </summary>
	private bool UseForContinousForms(int colorIndex, Vector2 tilePosition, out int neightbourCount)
	{
		neightbourCount = 0;
		List<bool> SamnessSuround = new List<bool>();
		for (int N=0; N < neighbourhood.Count; N++)
		{
			if (colorIndex == GetTileColorIndex(Manager.GetTileOnGrid(tilePosition + neighbourhood[N])))
			{
				neightbourCount++;
				SamnessSuround.Add(true);
			}
			else
			{
				SamnessSuround.Add(false);
			}
		}

		if (neightbourCount < 2)
		{
			return false;
		}
		else
		{
			
		}
		int local = 0;
		bool FirstValue = SamnessSuround[0];
		// Counts changes around the ring including the wrap back to the first entry; one run gives
		// 2 changes, while T,F,T,F,F,F gives 4, so more than 2 means split. The %6 ties this to
		// six offsets.
		for (int I=0; I < SamnessSuround.Count+1; I++)
		{
			if (SamnessSuround[I%6] != FirstValue)
				local++;
			FirstValue = SamnessSuround[I%6];
		}
		if (local > 2)
			return true;
		return false;
	}


	private IEnumerator WaitBeforPush(float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);
		StartCoroutine(pushTilesV3(0.1f));
		RefreshManagers();
	}

	public void Play()
	{
		m_playing = !m_playing;
		GameObject.Find("PlayLbl").GetComponent<UILabel>().text = m_playing? "pause" : "play";
	}


	public void Update()
	{
		// Crossing zero fires one war round and board update; the timer then stays negative until
		// a push sets it back to 10.
		if (m_playing && PlayTimer >= 0)
		{
			PlayTimer -= Time.deltaTime;
			if (PlayTimer < 0)
			{
				SimulateWar();
				Tick();
			}
		}
		if (GetContinue)
		{
			isUsedForContinousForm();
		}
		GetContinue = false;
		if (RandomColors)
		{
			FillWithRandomValue();
		}
		if (Rebuild)
		{
			BuildWarArea();
		}
		Rebuild= false;
	}

	public void BuildWarArea()
	{
		ResetNeightbourhood();
		FillingPercent = Mathf.Clamp(FillingPercent, 0, 100);
		// Start re-initialises everything and comes back here through SetDefaultMap with the flag
		// already cleared.
		if (reset)
		{
			reset = false;
			Start();
			return;
		}
		reset = false;
		PreparreGridFilling();
		FillGrid();
		// The first push runs with no delay between passes, placing tiles FillGrid could not.
		StartCoroutine(pushTilesV3(0f));
		RefreshManagers();

	}

	private void RefreshManagers(bool refreshCopyTo = true)
	{
		Manager.Refresh();
		if (refreshCopyTo && ManagerCopy != null)
		{
			// Colors are copied by index, so ManagerCopy must list at least as many tiles in the
			// same order.
			for (int I = 0; I < Manager.m_tiles.Count; I++ )
			{
				ManagerCopy.m_tiles[I].m_color = Manager.m_tiles[I].m_color;
			}
			ManagerCopy.Refresh();
		}
	}

	private void SaveManager()
	{
	}

	public void Back()
	{
		colorDomination.Clear();
		for (int I=0; I < 6; I++)
		{
			colorDomination.Add(0);
		}
		// Restores colors from ManagerSave by tile index, moving each tile between ColorsArea
		// lists and recounting colorDomination; both managers must list tiles in the same order.
		for (int I = 0; I < ManagerSave.m_tiles.Count; I++)
		{
			int currentIndex = GetTileColorIndex(Manager.m_tiles[I]);
			int newIndex = GetTileColorIndex(ManagerSave.m_tiles[I]);
			ColorsArea[currentIndex].Remove(Manager.m_tiles[I]);
			ColorsArea[newIndex].Add(Manager.m_tiles[I]);
			Manager.m_tiles[I].m_color = ManagerSave.m_tiles[I].m_color;
			colorDomination[GetTileColorIndex(ManagerSave.m_tiles[I])]++;
		}
	
		RefreshManagers();
	}

	/// <summary>
	/// A pass either lets the front color claim a white neighbour inside findStealableTile or
	/// steals the lowest-weight enemy tile next to it. A pass that finds nothing still uses up one
	/// of loopFreeTile, so entries may remain for the next run.
	/// </summary>
	IEnumerator pushTilesV3(float WaitTime)
	{
		int localLoopFreeTile = loopFreeTile;
		AlreadyTokenTiles.Clear();
		yield return new WaitForSeconds(0.1f);
		while (MissTile.Count > 0 && localLoopFreeTile >0)
		{
			if (WaitTime >0)
				yield return new WaitForSeconds(WaitTime);
			localLoopFreeTile--;
			List<int> neighborColor = new List<int> ();
			List<int> DominationOrder = new List<int> ();
			// Colors from the taker onward, wrapping: taker 4 gives 4,5,0,1,2,3; only the first
			// entry is read.
			DominationOrder.Add (MissTile [0]);
			DominationOrder.Add ((MissTile [0] + 1) % 6);
			DominationOrder.Add ((MissTile [0] + 2) % 6);
			DominationOrder.Add ((MissTile [0] + 3) % 6);
			DominationOrder.Add ((MissTile [0] + 4) % 6);
			DominationOrder.Add ((MissTile [0] + 5) % 6);
			TileParameter StealableTile = null;
			int StealableTileWheigth = 6;
			bool stealed = findStealableTile (DominationOrder, ref StealableTile, ref StealableTileWheigth);
			if (stealed && StealableTile != null) {
				ColorsArea [ColorTool.GetColorIndex (StealableTile.m_color)].Remove (StealableTile);
				AlreadyTokenTiles.Add (StealableTile);
				// The victim is appended at the back, so MissTile[0] still names the taker on the
				// next lines.
				MissTile.Add (ColorTool.GetColorIndex (StealableTile.m_color));
				StealableTile.m_color = ColorTool.GetColorFromIndex (MissTile [0]);
				ColorsArea [MissTile [0]].Add (StealableTile);
				MissTile.RemoveAt (0);
			}
			RefreshManagers(false);
		}
		yield return new WaitForSeconds(0.1f);
		PlayTimer = 10;
		RefreshManagers();
	}

	/// <summary>
	/// The first white neighbour found is claimed at once and its entry removed, and false tells
	/// the caller not to steal. Otherwise the lowest-weight enemy neighbour is kept and true is
	/// returned, possibly with no tile.
	/// </summary>
	private bool findStealableTile(List<int> DominationOrder, ref TileParameter StealableTile, ref int StealableTileWheigth)
	{
		foreach (TileParameter t in ColorsArea[MissTile[0]])
		{
			int colorIndex = MissTile[0];
			foreach (Vector2 N in neighbourhood)
			{
				TileParameter tile = Manager.GetTileOnGrid(t.m_Position + N);
				if (tile == null || ColorOrigin.Contains(t.m_Position + N))
					continue;
				int tileColorIndex = GetTileColorIndex(tile);

				if (tile.m_color == Color.white)
                {
                    AddTileToList(colorIndex, tile);
                    MissTile.RemoveAt(0);
                    return false;

                }
				else
				{
					if (tileColorIndex < 0 || tileColorIndex == colorIndex)
						continue;
					int localSuroundingCount = 0;
					int localStealableTileWeight = 0;
                    
                    // Base weight is the candidate's count of same-colored neighbours.
                    bool UsedForContinousForms = UseForContinousForms(tileColorIndex, t.m_Position + N, out localStealableTileWeight);
								
					// Counts the candidate's neighbours that are off the grid or already the
					// taker's color; reaching 5 sets the weight to Int32.MaxValue.
					for (int K = 0; K < neighbourhood.Count; K++)
					{
						Vector2 neightboor2 = neighbourhood[K];
						TileParameter tile2 = Manager.GetTileOnGrid(tile.m_Position + neightboor2);
						if (tile2 == null)
						{
							IncreaseSuroundingCount(ref localSuroundingCount, ref localStealableTileWeight);
						}
						else
						{
							int index = ColorTool.GetColorIndex(tile2.m_color);
							if (index == DominationOrder[0])
							{
								IncreaseSuroundingCount(ref localSuroundingCount, ref localStealableTileWeight);
							}
							if (index != DominationOrder[0])
								continue;

						}

					}
					// These assignments replace the weight outright, in this order: a tile whose
					// loss would split its color gets 1000, then a tile already stolen this run
					// gets 10.
					if (UsedForContinousForms)
					{
						localStealableTileWeight = 1000; 
					}

					if (AlreadyTokenTiles.Contains(tile))
					{
						localStealableTileWeight = 10; 
					}
					// Strict less-than keeps the first candidate on ties.
					if (StealableTile == null || localStealableTileWeight  < StealableTileWheigth)
					{
						StealableTile = tile;
						StealableTileWheigth = localStealableTileWeight ;
					}
				}
			}
		}	
		return true;
	}

	private int GetDominationIndex(int colorIndex, List<int> dominationOrder)
	{
		for (int i = 0; i < 6; i++)
		{
			if (colorIndex == dominationOrder[i])
				return i;
		}
		return 1;
	}

	/// <summary>
	/// Off-grid positions give -2, which callers treat as no neighbour.
	/// </summary>
	private int GetTileColorIndex(TileParameter tile)
	{
		if (tile == null)
			return -2;
		return ColorTool.GetColorIndex(tile.m_color);
	}

	private void IncreaseSuroundingCount(ref int localSuroundingCount, ref int localStealableTileWeight)
	{
		localSuroundingCount++;
		if (localSuroundingCount == 5)
			localStealableTileWeight = Int32.MaxValue;
	}

	/// <summary>
	/// Whitens and frees every tile, then seeds each color with its origin tile; ColorOrigin needs
	/// at least six entries.
	/// </summary>
	private void PreparreGridFilling()
	{
		AlreadyTokenTiles = new List<TileParameter>();
		FreeTiles = new List<TileParameter>();
		FreeTiles.AddRange(Manager.m_tiles);
		foreach (TileParameter t in Manager.m_tiles)
		{
			t.m_color = Color.white;
		}
		ColorsArea = new List<List<TileParameter>>();
		for (int I = 0; I < 6; I++)
		{
			ColorsArea.Add(new List<TileParameter>());
			AddTileToList(I, Manager.GetTileOnGrid(ColorOrigin[I]));
		}
	}

	void FillGrid()
	{
		MissTile = new List<Int32>();
		int i = 0;
		int colorIndex = 0;
		List<int> colorDominationSave = new List<int>();
		colorDominationSave.AddRange(colorDomination);
		for (int I = 0; I < 6; I++)
		{
			// Quota is the truncated share of the target: 18 at 50% gives 9, and 5 at 50% gives 2.
			colorDominationSave[I] = (int)(colorDominationSave[I] * FillingPercent / 100f);
		}
		int ColorMinus = 0;
		int loop = LoopsCount;
		// Each round gives every color with quota left one tile, so at most LoopsCount tiles per
		// color are placed here. ColorMinus ends the loop early once all six quotas reach zero,
		// and quota left after the last round is not queued.
		while (ColorMinus < 6 && loop >0)
		{
			loop--;
			for (int I = 0; I < 6; I++)
			{
				colorIndex = I;
				int cm = colorDominationSave[colorIndex];
				if (cm > 0)
				{
					colorDominationSave[colorIndex]--;
					if (colorDominationSave[colorIndex] == 0)
						ColorMinus++;
					TileParameter nearest = GetNearestClearCell(ColorOrigin[colorIndex], colorIndex);
					if (nearest != null)
					{
						AddTileToList(colorIndex,nearest);
					}
					else
					{
						// A color with no free white tile beside its area is queued for the push
						// instead.
						MissTile.Add(colorIndex);
					}
				}

			}

		}	
	}

	/// <summary>
	/// Does not take the tile out of any previous color's list.
	/// </summary>
	private void AddTileToList(int colorIndex,TileParameter nearest)
	{
		nearest.m_color = ColorTool.GetColorFromIndex(colorIndex);
		ColorsArea[colorIndex].Add(nearest);
		FreeTiles.Remove(nearest);
	}

	/// <summary>
	/// Walks the color's tiles from newest to oldest and returns as soon as one has a free white
	/// neighbour, so only that tile's neighbours compete; the one closest to center wins, and on
	/// equal distance the one closer to MapCenter.
	/// </summary>
	TileParameter GetNearestClearCell(Vector2 center, int CurrentColor)
	{
		TileParameter nearest = null;
		int neighbours = 0;
		for (int I = ColorsArea[CurrentColor].Count-1; I > -1; I--)
		{
			TileParameter t = ColorsArea[CurrentColor][I];

			foreach (Vector2 N in neighbourhood)
			{
				TileParameter tile = Manager.GetTileOnGrid(t.m_Position + N);
				if (tile == null || !FreeTiles.Contains(tile))
					continue;
				if (tile.m_color != Color.white)
					continue;
				if (nearest == null || GetDistance(tile.m_Position, center) < GetDistance(nearest.m_Position, center))
				{
					nearest = tile;
				}
				else
				{
					int localNeighbours = 0;
					foreach (Vector2 N2 in neighbourhood)
					{
						TileParameter local = Manager.GetTileOnGrid(tile.m_Position + N);
						if (local == null)
							continue;
						int value = ColorTool.GetColorIndex(local.m_color);
						if (value == CurrentColor)
						{
							localNeighbours++;
						}
					}

					if (GetDistance(tile.m_Position, center) == GetDistance(nearest.m_Position, center) && GetDistance(tile.m_Position, MapCenter) < GetDistance(nearest.m_Position, MapCenter))
					{
						nearest = tile;
						neighbours = localNeighbours;
					}
				}
			}
			if (nearest != null)
				return nearest;
		}
		
		return nearest;
	}

	/// <summary>
	/// A white tile touching several of the color's tiles is listed once per contact.
	/// </summary>
	List<TileParameter> Getneighbors(int colorIndex)
	{
		List<TileParameter> list = new List<TileParameter>();
		foreach (TileParameter t in ColorsArea[colorIndex])
		{
			foreach (Vector2 N in neighbourhood)
			{
				TileParameter local = Manager.GetTileOnGrid(t.m_Position + N);
				if (local != null && local.m_color == Color.white)
				{
					list.Add(local);
				}
			}
		}	
		return list;
	}

	float GetDistance(Vector2 v1, Vector2 v2)
	{
		Vector2 vect = v2 - v1;
		// Squared center distance for axial hex coordinates, truncated to int: every neighbour
		// offset gives 1, (1,1) gives 3 and (2,0) gives 4.
		return (int)( vect.x * vect.x + vect.y * vect.y + vect.x * vect.y);
	}

	public void LateUpdate()
	{
	}

}
