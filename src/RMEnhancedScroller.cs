using EnhancedUI.EnhancedScroller;

/// <summary>The game's list scroller (the EnhancedScroller plug-in as the game uses it).</summary>
public class RMEnhancedScroller : EnhancedScroller
{
}
