/*
 * Defines an enumeration with three members, None, Trim and Rotate, valued 0 to 2.
 */
namespace Flexibility.surface {
    public enum MySweepMiterType {
        None,
        Trim,
        Rotate,
    }
}
