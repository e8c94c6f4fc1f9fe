using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// Base of the data assets (RarityList, TrialCharacterList, SkinImporter). Their fields are
	/// filled by the scene code from JSON in Resources.
	/// </summary>
	public abstract class ScriptableJSONObject : ScriptableObject
	{
	}
}
