/*
 * Small helpers for comma-grouped number strings, linear range remapping, and Vector3 copies with
 * one axis set or offset.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class ExtensionMethods {
    public static string ToCommaStringDecimal(this float value) {
        // Groups thousands and keeps two decimals, so 1234.5 gives 1,234.50 under comma grouping;
        // the separators follow the current culture.
        return string.Format("{0:#,###0.00}", value);
    }

    public static string ToCommaStringDecimal(this ObscuredFloat value) {
        return string.Format("{0:#,###0.00}", value);
    }

    public static string ToCommaString(this float value) {
        return string.Format("{0:#,###0}", value);
    }

    public static string ToCommaString(this int value) {
        return string.Format("{0:#,###0}", value);
    }

    public static string ToCommaString(this ObscuredInt value) {
        return string.Format("{0:#,###0}", value);
    }

    public static float Remap(this float value, float from1, float to1, float from2, float to2) {
        // Maps linearly, so 5 on 0..10 to 100..200 gives 150. Inputs outside the first range
        // extrapolate, and equal from1 and to1 divide by zero.
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    public static float RemapClamped(this float value, float from1, float to1, float from2, float to2) {
        // With from1 below to1, values outside the range are pulled to the nearer end; for
        // example, 15 on 0..10 becomes 10 and gives 200.
        if (value < from1)
            value = from1;
        if (value > to1)
            value = to1;
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }


    public static Vector3 MoveXTo(this Vector3 v, float to) {
        // Vector3 is a struct, so these helpers change and return a copy, and the caller must
        // assign the result back.
        v.x = to;
        return v;
    }

    public static Vector3 MoveYTo(this Vector3 v, float to) {
        v.y = to;
        return v;
    }

    public static Vector3 MoveZTo(this Vector3 v, float to) {
        v.z = to;
        return v;
    }

    public static Vector3 AddXTo(this Vector3 v, float to) {
        v.x += to;
        return v;
    }
    public static Vector3 AddYTo(this Vector3 v, float to) {
        v.y += to;
        return v;
    }

    public static Vector3 AddZTo(this Vector3 v, float to) {
        v.z += to;
        return v;
    }
}
