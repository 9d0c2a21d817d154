using System;

namespace BL.MD
{
	///<summary>漫画データ</summary>
	[Serializable]
	public class Manga
	{
		///<summary>ID</summary>
		public int id;
		
		///<summary>タイトル</summary>
		public string title;

		///<summary>レイティング</summary>
		public int rating;

		///<summary>ページ数</summary>
		public int page;

		///<summary>漫画画像のパス</summary>
		public string path;
	}
}
