using UnityEngine;

/// <summary>
/// A pooled cube on a grid cell: six coloured faces, one material per ECubeSide, and its own roll,
/// slide and drop movement. The grid decides where it goes; the cube only moves there.
/// </summary>
public class CubeScript : MonoBehaviour 
{
	#region Fields

	public float 						rollTime						= 0.2f;
	public float 						slideSpeed						= 8.0f;
	public float 						dropHeight						= 6.0f;
	public float 						dropAcceleration				= 40.0f;

	[HideInInspector]
	public ECubeType 					createOnDestroy					= ECubeType.None;
	[HideInInspector]
	public ECubeType 					type							= ECubeType.Normal;
	[HideInInspector]
	public ObjectPoolScript 			fromPool;
	[HideInInspector]
	public int 							gridX;
	[HideInInspector]
	public int 							gridY;
	[HideInInspector]
	public bool 						matched;

	public GridScript 					grid							{ get; private set; }

	private EColour[] 					sideColours						= new EColour[6];
	private CellScript 					cell;
	private bool 						rolling;
	private bool 						sliding;
	private bool 						dropping;
	private float 						moveTimer;
	private float 						dropSpeed;
	private ESide 						moveSide;
	private Vector3 					startPosition;
	private Vector3 					endPosition;
	private Quaternion 					startRotation;
	private Quaternion 					endRotation;
	private Vector3 					pivot;
	private Vector3 					rollAxis;
	private bool 						rollOverEdge;

	#endregion

	#region Methods

	/// <summary>
	/// Also hands the camera's gradient settings to every face material, which is why
	/// CameraScript.OnValidate calls it again.
	/// </summary>
	public void SetGrid(GridScript newGrid)
	{
		grid = newGrid;
		foreach (Material material in GetComponent<Renderer>().materials)
		{
			material.SetColor("_GradientTop", CameraScript.instance.cubeGradientTop);
			material.SetColor("_GradientBottom", CameraScript.instance.cubeGradientBottom);
			material.SetFloat("_GradientFactor", CameraScript.instance.cubeGradientFactor);
		}
	}

	public CellScript GetCell()
	{
		return cell;
	}

	/// <summary>
	/// Puts the cube straight onto a cell, square to the cell's grid.
	/// </summary>
	public void PlaceOnCell(CellScript newCell)
	{
		rolling = sliding = dropping = false;
		matched = false;
		SetCell(newCell);
		transform.rotation = newCell.grid.transform.rotation;
		transform.position = RestPosition(newCell);
	}

	/// <summary>
	/// Places the cube above a cell and lets it fall onto it.
	/// </summary>
	public void DropOntoCell(CellScript newCell)
	{
		PlaceOnCell(newCell);
		endPosition = transform.position;
		transform.position = endPosition + newCell.grid.gridUp * dropHeight;
		dropSpeed = 0.0f;
		dropping = true;
	}

	void SetCell(CellScript newCell)
	{
		cell = newCell;
		newCell.cube = this;
		gridX = newCell.gridX;
		gridY = newCell.gridY;
	}

	/// <summary>
	/// Frees the cell; GetCell still answers the cell the cube stood on until ClearCell.
	/// </summary>
	public void LeaveCell()
	{
		if (cell != null && cell.cube == this)
			cell.cube = null;
	}

	public void ClearCell()
	{
		LeaveCell();
		cell = null;
	}

	Vector3 RestPosition(CellScript onCell)
	{
		return onCell.transform.position + onCell.grid.gridUp * 0.5f;
	}

	/// <summary>
	/// Starts a quarter turn over the edge toward the target cell, which the cube takes at once.
	/// </summary>
	public void RollTo(CellScript target, ESide side)
	{
		GridScript oldGrid = grid;
		Vector3 oldUp = oldGrid.gridUp;
		Vector3 edgePoint, direction;
		oldGrid.GetSideVectors(side, out edgePoint, out direction);

		MoveToCell(target);
		moveSide = side;
		startPosition = transform.position;
		startRotation = transform.rotation;
		endPosition = RestPosition(target);
		rollAxis = Vector3.Cross(oldUp, direction);
		endRotation = Quaternion.FromToRotation(oldUp, target.grid.gridUp) * Quaternion.AngleAxis(90.0f, rollAxis) * startRotation;
		pivot = startPosition + direction * 0.5f - oldUp * 0.5f;
		// A roll that changes height or grid follows a straight line rather than the edge.
		rollOverEdge = (target.grid == oldGrid);
		moveTimer = 0.0f;
		rolling = true;
	}

	/// <summary>
	/// Takes the target cell at once, and its grid, and a place in that grid's cubes, when that is
	/// another.
	/// </summary>
	void MoveToCell(CellScript target)
	{
		ClearCell();
		SetCell(target);
		if (target.grid != grid)
		{
			grid.cubes.Remove(this);
			target.grid.cubes.Add(this);
			SetGrid(target.grid);
		}
	}

	void SlideTo(CellScript target)
	{
		MoveToCell(target);
		startPosition = transform.position;
		endPosition = RestPosition(target);
		moveTimer = 0.0f;
		sliding = true;
		GameObject skid = GameObject.Instantiate(GameControllerScript.instance.snowSkidEffect, transform.position, transform.rotation);
		skid.GetComponent<OneShotEffectScript>().Play();
	}

	void Update()
	{
		if (rolling)
		{
			moveTimer += Time.deltaTime;
			float t = Mathf.Clamp01(moveTimer / rollTime);
			if (rollOverEdge)
			{
				Quaternion turn = Quaternion.AngleAxis(90.0f * t, rollAxis);
				transform.position = pivot + turn * (startPosition - pivot);
			}
			else
				transform.position = Vector3.Lerp(startPosition, endPosition, t);
			transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
			if (t >= 1.0f)
			{
				rolling = false;
				transform.position = endPosition;
				transform.rotation = endRotation;
				Landed();
			}
		}
		else if (sliding)
		{
			moveTimer += Time.deltaTime;
			float distance = Vector3.Distance(startPosition, endPosition);
			float t = distance > 0.0f ? Mathf.Clamp01(moveTimer * slideSpeed / distance) : 1.0f;
			transform.position = Vector3.Lerp(startPosition, endPosition, t);
			if (t >= 1.0f)
			{
				sliding = false;
				Landed();
			}
		}
		else if (dropping)
		{
			dropSpeed += dropAcceleration * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, endPosition, dropSpeed * Time.deltaTime);
			if (transform.position == endPosition)
			{
				dropping = false;
			}
		}
	}

	/// <summary>
	/// Paint colours the face that lands on it; ice carries the cube on to the next free valid cell.
	/// </summary>
	void Landed()
	{
		EColour paint;
		if (GetPaintColour(cell.behaviour, out paint))
			SetSideColour(GetLocalSide(-grid.gridUp), paint);

		if (cell.behaviour == ECellBehaviour.Ice)
		{
			CellScript next = cell.GetCellInDirection(moveSide);
			if (next != null && next.behaviour != ECellBehaviour.Invalid && next.cube == null)
			{
				next.moveIndex = cell.moveIndex;
				SlideTo(next);
			}
		}
	}

	static bool GetPaintColour(ECellBehaviour behaviour, out EColour colour)
	{
		switch (behaviour)
		{
			case ECellBehaviour.YellowPaint:
				colour = EColour.Yellow;
				return true;
			case ECellBehaviour.RedPaint:
				colour = EColour.Red;
				return true;
			case ECellBehaviour.GreenPaint:
				colour = EColour.Green;
				return true;
			case ECellBehaviour.PinkPaint:
				colour = EColour.Pink;
				return true;
			case ECellBehaviour.BluePaint:
				colour = EColour.Blue;
				return true;
			case ECellBehaviour.OrangePaint:
				colour = EColour.Orange;
				return true;
		}
		colour = EColour.White;
		return false;
	}

	public bool IsMoving()
	{
		return rolling || sliding || dropping;
	}

	public bool IsMatchable()
	{
		return cell != null && !IsMoving() && !matched;
	}

	static Vector3 GetSideVector(ECubeSide side)
	{
		switch (side)
		{
			case ECubeSide.PlusX: return Vector3.right;
			case ECubeSide.MinusX: return -Vector3.right;
			case ECubeSide.PlusY: return Vector3.up;
			case ECubeSide.MinusY: return -Vector3.up;
			case ECubeSide.PlusZ: return Vector3.forward;
		}
		return -Vector3.forward;
	}

	/// <summary>
	/// The face of the cube that now points closest to the world direction.
	/// </summary>
	ECubeSide GetLocalSide(Vector3 worldDirection)
	{
		ECubeSide best = ECubeSide.PlusY;
		float bestDot = float.MinValue;
		for (ECubeSide side = ECubeSide.PlusX; side <= ECubeSide.MinusZ; side++)
		{
			float dot = Vector3.Dot(transform.rotation * GetSideVector(side), worldDirection);
			if (dot > bestDot)
			{
				bestDot = dot;
				best = side;
			}
		}
		return best;
	}

	public EColour GetColourForSideWorldSpace(ECubeSide side)
	{
		return sideColours[(int)GetLocalSide(GetSideVector(side))];
	}

	public EColour GetSideColour(ECubeSide side)
	{
		return sideColours[(int)side];
	}

	public void SetSideColour(ECubeSide side, EColour colour)
	{
		sideColours[(int)side] = colour;
		GetComponent<Renderer>().materials[(int)side].SetColor("_Colour", ColourScript.GetColour(colour));
	}

	#endregion
}
