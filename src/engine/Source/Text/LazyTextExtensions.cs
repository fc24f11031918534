/*
 * Adds AppendInColor overloads that take a Unity Color and one to five arguments. Each overload
 * converts the colour with ToColor and passes the same arguments to LazyText's AppendInColor. It
 * then returns the same text instance, so calls can be chained.
 */
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;

internal static class LazyTextExtensions
{
	public static LazyText AppendInColor(this LazyText text, Color color, object arg0) { text.AppendInColor(color.ToColor(), arg0); return text; }
	public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1) { text.AppendInColor(color.ToColor(), arg0, arg1); return text; }
	public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2) { text.AppendInColor(color.ToColor(), arg0, arg1, arg2); return text; }
	public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2, object arg3) { text.AppendInColor(color.ToColor(), arg0, arg1, arg2, arg3); return text; }
	public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2, object arg3, object arg4) { text.AppendInColor(color.ToColor(), arg0, arg1, arg2, arg3, arg4); return text; }
}
