// Stand-in for the 2D Toolkit (tk2d): text meshes, sprites and sprite animators that keep what the game
// sets on them; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color;
}

public class tk2dSprite : MonoBehaviour {
	public Color color;
}

public class tk2dSpriteAnimator : MonoBehaviour {
	// The name of the clip playing, null once stopped.
	public string clip;
	public void Play(string name) => clip = name;
	public void Stop() => clip = null;
}
