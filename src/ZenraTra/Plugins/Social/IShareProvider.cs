/*
 * Shares content described by string parameters, with an optional picture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra.Plugins.Social
{
	public interface IShareProvider
	{
		void Share(Dictionary<string, string> pars, Texture2D pic = null);
	}
}
