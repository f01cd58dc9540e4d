/*
 * Implements IShaderLoader by passing names straight to Shader.Find; Find is virtual, so
 * subclasses can replace it.
 */
using UnityEngine;

namespace ShaderUtils
{
	public class DefaultShaderLoader : IShaderLoader
	{
		public virtual Shader Find(string name)
		{
			return Shader.Find(name);
		}
	}
}
