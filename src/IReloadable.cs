/*
 * Base for components that can be told to reload their content.
 */
using UnityEngine;

public abstract class IReloadable : MonoBehaviour
{
	public abstract void Reload();
}
