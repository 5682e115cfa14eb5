/// <summary>
/// Wall a door sits on, clockwise, so opposite sides differ by 2 (Room.CalcTimesToRotate).
/// </summary>
public enum DOORDIRECTION
{
    NORTH,
    EAST,
    SOUTH,
    WEST
}
