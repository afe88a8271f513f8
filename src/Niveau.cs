/// <summary>
/// Level rows from ceiling down to floor; Background shares the value of PlaneCount.
/// </summary>
public enum Niveau
{
	Ceiling,
	CeilingObstacle3,
	CeilingObstacle2,
	CeilingObstacle1,
	CeilingObstacle0,
	FloorObstacle,
	Floor,

	PlaneCount,
	Background = PlaneCount,
	Item,
	Count
}
