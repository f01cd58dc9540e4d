/*
 * Global settings read by the effects: inGameRuntime switches their editor behaviour, and loader
 * must be set before any effect calls Find.
 */
using UnityEngine;

namespace ShaderUtils
{
	public class ShaderRuntime
	{
		public static bool inGameRuntime = false;
		public static IShaderLoader loader = null;
	}
}
