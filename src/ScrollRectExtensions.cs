/*
 * Extension methods that jump a ScrollRect to the top (normalized y 1) or the bottom (y 0), also
 * resetting x to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ScrollRectExtensions
{
	public static void ScrollToTop (this  ScrollRect scrollRect)
	{
        scrollRect.normalizedPosition = new Vector2 (0, 1);
	}
	
	public static void ScrollToBottom (this  ScrollRect scrollRect)
	{
        scrollRect.normalizedPosition = new Vector2 (0, 0);
	}
}
