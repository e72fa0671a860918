/*
 * Declares small shared enums for axes, comparisons, log levels, planes, rounding, update loops
 * and directions.
 */
namespace TorriVel.Framework
{
    public enum Axis
    {
        /// <summary>
        /// The negative axes are listed after the positive ones, so X, Y and Z keep the default
        /// values 0, 1 and 2.
        /// </summary>
        X, Y, Z, NegativeX, NegativeY, NegativeZ
    }

    public enum ComparisonType
    {
        LessThan, LessThanOrEqual, GreaterThan, GreaterThanOrEqual, Equal, NotEqual
    }

    public enum LogTypes
    {
        Info, Warning, Error, Debug
    }

    public enum Plane
    {
		XY, XZ, YZ
    }

    public enum RoundingType
    {
        Round, Floor, Ceil
    }
	
    public enum UpdateType
    {
        Update, FixedUpdate, LateUpdate
    }

    public enum Vector3Direction
    {
        Forward, Backward, Right, Left, Up, Down
    }
}
namespace TorriVel.Management { public enum GameState { Gameplay, Paused, Cutscene, MainMenu} }
