/*
 * Appends codex topic links to lazy text, but only when a title parameter exists for the topic.
 * Both methods share one cached key mapping and check that the key has a value. They then build
 * the link markup in a pooled builder and return the same text for chaining.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using System;

using Parameters = Telmetra.StarDynasties.Engine.Parameters;

internal static class CodexExtensions
{
	public static LazyText AppendSeeTopic(this LazyText text, string topicID)
	{
		// For topic "Combat" the key becomes "Link.Combat.Title", and that parameter's string is
		// the visible link label.
		string format = CodexExtensions.GetTopicTitleParamKey.Map(topicID);
		// Without a title value nothing is appended and the text comes back unchanged.
		if (Parameters.IsKeyPresentWithValue(format))
		{
			using (TextBuilder textBuilder = TextBuilder.Get())
			{
				textBuilder.Append("<helptext>" + Environment.NewLine + Environment.NewLine + "See Codex Topic: <link=\"").Append(topicID).Append("\">").Append(Parameters.GetString(format)).Append("</link></helptext>");
				text.Append(textBuilder);
			}
		}
		return text;
	}

	public static LazyText AppendClickForTopic(this LazyText text, string topicID)
	{
		string format = CodexExtensions.GetTopicTitleParamKey.Map(topicID);
		if (Parameters.IsKeyPresentWithValue(format))
		{
			using (TextBuilder textBuilder = TextBuilder.Get())
			{
				// Same markup as above, with different wording and a click hint.
				textBuilder.Append("<helptext>" + Environment.NewLine + Environment.NewLine + "See Topic: <link=\"").Append(topicID).Append("\">").Append(Parameters.GetString(format)).Append("</link> (Click to Read)</helptext>");
				text.Append(textBuilder);
			}
		}
		return text;
	}

	private static CachedStringOperation GetTopicTitleParamKey = new CachedStringOperation((string s) => "Link." + s + ".Title");
}
