/// <summary>
/// Depth of a ParallaxItem; the higher the level, the faster it scrolls.
/// </summary>
public enum ParallaxLevel {
	LEVEL1, LEVEL2, LEVEL3
}
