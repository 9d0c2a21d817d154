using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シナリオのシートごとのリソース一覧(AssetBundleに入っている)
/// </summary>
public class SRData : ScriptableObject
{
	public List<SRSheet> sheets = new List<SRSheet>();

	[Serializable]
	public class SRSheet
	{
		public string name;
		public List<SRFile> list = new List<SRFile>();
	}

	[Serializable]
	public class SRFile
	{
		/// <summary>
		/// Unity serializes these fields by name; renaming one loses data in existing AssetBundles.
		/// </summary>
		public string FilePath;
	}
}
