/*
 * Defines an enumeration with two members, Element and Mat, valued 0 and 1.
 */
namespace Flexibility.arch {
    public enum Subcategory {
        Element,
        Mat,
    }
}
