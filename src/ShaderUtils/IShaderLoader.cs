/*
 * An interface for anything that finds and returns a Shader by its name.
 */
using UnityEngine;

namespace ShaderUtils
{
	public interface IShaderLoader
	{
		Shader Find(string name);
	}
}
