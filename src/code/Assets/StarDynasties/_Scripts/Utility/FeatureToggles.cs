/*
 * Global feature flags; DevTools is hard-coded on.
 */
using UnityEngine;

internal static class FeatureToggles {
    public static readonly bool DevTools = true;
}
