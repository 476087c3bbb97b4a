/*
 * Distinct power-of-two flags for Ctrl, Alt, Shift and Win, combinable with bitwise OR.
 */
namespace FenraLio {

    public static class Modifiers {
        public const int Ctrl = 1, Alt = 2, Shift = 4, Win = 8;
    }
}
