using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Linq;
using UnityEngine.UI;
using Spine.Unity;
using BL;
using BL.MD;

public class AssetBundleManger : SingletonMonoBehaviour<AssetBundleManger>
{
	public GameObject jj;

	public Text mTextProgress;

	[SerializeField]
	string PlannerURL;

	[SerializeField]
	string ClientURL;

	[SerializeField]
	string DevelopURL;

	[SerializeField]
	string StagingURL;

	[SerializeField]
	string MasterURL;

	string accessfile;

	bool isDlcheck1;
	bool isDlcheck2;
	bool isDlcheck3;
	bool isDlcheck4;
	bool isDlcheck5;
	bool isDlcheck6;
	bool isDlcheck7;

	public int nowLoadCount;

	[System.NonSerialized]
	public string AssetBundleVersion;
	[System.NonSerialized]
	public string new_battle;
	[System.NonSerialized]
	public string AssetBundleVersionAll;
	[System.NonSerialized]
	public string TitleVoice;

	//全体のダウンロードリストをだアセットバンドル名取得
	List<string> requirelist = new List<string>();

	//LoadAssetBundle関数でロードしたアセットバンドルを管理するディクショナリ
	Dictionary<string, AssetBundle> assetBundlelistM = new Dictionary<string, AssetBundle>();
	//LoadAssetBundle関数でロードしたアセットバンドルを管理するディクショナリ
	public Dictionary<string, AssetBundle> Card_s = new Dictionary<string, AssetBundle>();
	//LoadAssetBundle関数でロードしたアセットバンドルを管理するディクショナリ
	public Dictionary<string, AssetBundle> Battle_BG = new Dictionary<string, AssetBundle>();

	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist2 = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist3 = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist4 = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist5 = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist6 = new Dictionary<string, AssetBundle>();
	//DownLoadAssetBundleコルーチンで保存するディクショナリ(不要になったら破棄)
	Dictionary<string, AssetBundle> assetBundlelist7 = new Dictionary<string, AssetBundle>();

	//ダウンロードするリストを格納します
	public Dictionary<string, string> olddatalist2 = new Dictionary<string, string>();
	public Dictionary<string, string> olddatalist3 = new Dictionary<string, string>();
	public Dictionary<string, string> olddatalist4 = new Dictionary<string, string>();
	public Dictionary<string, string> olddatalist5 = new Dictionary<string, string>();
	public Dictionary<string, string> olddatalist6 = new Dictionary<string, string>();
	public Dictionary<string, string> olddatalist7 = new Dictionary<string, string>();

	//ダウンロードするリストを格納します
	public Dictionary<string, string> hashList = new Dictionary<string, string>();

	List<string> csvfile = new List<string>();
	public Dictionary<string, string> olddatalist = new Dictionary<string, string>();
	Dictionary<string, string> newdatalist = new Dictionary<string, string>();

	Queue<string> queue = new Queue<string>();

	//ダウンロードするリストを格納します
	public Dictionary<string, int> testcsv = new Dictionary<string, int>();

	//付け替えボイスリストを格納します
	public Dictionary<string, string> mLoadingVoiceList = new Dictionary<string, string>();
	//付け替えボイスAssetBundleを格納します
	Dictionary<string, AssetBundle> mLoadingVoice = new Dictionary<string, AssetBundle>();

	public IEnumerator Test_AssetBundleDownLoad(string csvname)
	{
		StartCoroutine(SetTextPercent());
		AssetBundleManger.instance.jj.SetActive(true);

		//AssetBundleで使用するcsvをセットする。
		AssetBundleManger.instance.Test_setcsvname(csvname);

		//AssetBundleに使用するcsvを読み込み、行を取得する。
		yield return AssetBundleManger.instance.Test_gyouCnt();

		//行の取得を終えたらDLしたいAssetBundleを記録用のディクショナリに保存する
		yield return StartCoroutine(AssetBundleManger.instance.Test_OldDataList());

		AssetBundleManger.instance.jj.SetActive(false);
	}

	private IEnumerator SetTextPercent()
	{
		while (true)
		{
			AssetBundleManger.instance.mTextProgress.text = string.Format("ロード中 {0:f2}%", AssetBundleManger.instance.GetDownLoadPercent() * 100f);
			yield return null;
		}
	}

	//セグメント　0
	public IEnumerator Start0()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old());
		isDlcheck1 = true;
		yield return null;
	}
	//セグメント　2
	public IEnumerator Start2()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old2());
		isDlcheck2 = true;
		yield return null;
	}
	//セグメント　3
	public IEnumerator Start3()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old3());
		isDlcheck3 = true;
		yield return null;
	}
	//セグメント　4
	public IEnumerator Start4()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old4());
		isDlcheck4 = true;
		yield return null;
	}
	//セグメント　5
	public IEnumerator Start5()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old5());
		isDlcheck5 = true;
		yield return null;
	}
	//セグメント　6
	public IEnumerator Start6()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old6());
		isDlcheck6 = true;
		yield return null;
	}
	//セグメント　7
	public IEnumerator Start7()
	{
		//リストの中から条件を満たしたものをダウンロードする
		yield return StartCoroutine(DownLoadAssetBundle_old7());
		isDlcheck7 = true;
		yield return null;
	}

	void Awake()
	{

#if UNITY_STANDALONE_OSX
	MasterURL = "http://local-file/../Unity/shingekisshi-jp/AssetBundle";
#elif UNITY_EDITOR
		MasterURL = "http://local-file/../../AssetBundle";
#endif

		SetCsvList();
		SetCsvName();
		SwitchAccessFileName();
	}

	//アクセス先のパスを変える
	void SwitchAccessFileName()
#if UNITY_IPHONE
		{
			{
				accessfile = "AssetBundleiOS";
			}
	}
#elif UNITY_ANDROID
	{
		{
			accessfile = "AssetBundleAndroid";
		}
	}
#else
	{
		accessfile = "AssetBundlePC";
	}
#endif

	public string BaseURL
	{
		get
		{
			return APIManager.instance.isPlannerURL ? PlannerURL : APIManager.instance.isClientURL ? ClientURL : APIManager.instance.isDevelopURL ? DevelopURL : APIManager.instance.isStagingURL ? StagingURL : MasterURL;
		}
	}

	/* AssetBundleのリソースを所得方法 */
	/// <summary>
	/// URLとDLするハッシュを渡してダウンロードを行う
	/// </summary>
	/// <param name="Url">DLするリソースのURLを指定</param>
	/// <param name="hash">DLするリソースのhashを指定</param>
	/// <param name="crc"></param>
	/// <returns></returns>
	public IEnumerator DownloadTypeCheck(string Url, string hash, uint crc = 0)
	{
		int Hashi = 0;
		if (hash != "none")
		{
			Hashi = System.Convert.ToInt32(hash, 16);
		}

		WWW www = WWW.LoadFromCacheOrDownload(Url, Hashi, crc);
		yield return www;
	}

	//utyasetの実態得る
	public void LoadAssetBundle()
	{
		TextAsset textAsset = (TextAsset)UnityEngine.Resources.Load("AssetBundleVersion") as TextAsset;
		StringReader textReader = new StringReader(textAsset.text);

		int gyou = 0;
		List<string[]> CSVData = new List<string[]>();
		textReader.ReadLine();
		while (textReader.Peek() > -1)
		{
			string lineString = textReader.ReadLine();
			CSVData.Add(lineString.Split(','));
			gyou++;
		}
		for (int genzai = 0; genzai < CSVData.Count; genzai++)
		{
			//データの登録
			AddRequireList(CSVData[genzai][0]);
		}
	}

	/// <summary>
	/// マスターリストに該当するファイル名を登録
	/// </summary>
	/// <param name="imgname"></param>
	private void AddRequireList(string imgname)
	{
		requirelist.Add(imgname);
	}

	/// <summary>
	/// ダウンロードの進捗を取得
	/// </summary>
	public float GetDownLoadPercent()
	{
		if ((olddatalist.Count + newdatalist.Count) == 0)
		{
			return 0;
		}

		return (float)(nowLoadCount) / (float)(Test_GetCntDLResources());
	}

	//既にDL済みか
	public bool IsAlreadyDownload(string assetName)
	{
		assetName = assetName.ToLower();

		return assetBundlelistM.ContainsKey(assetName);
	}

	/// <summary>
	/// AssetBundleからSprite画像を抽出する
	/// </summary>
	/// <param name="assetname"></param>
	/// <returns></returns>
	public Sprite GetSpriteFromAssetBundle(string assetName)
	{
		//顔アイコンの名前は歯抜けがあるので、AB名と画像の名前が異なる場合があるため、あえて変えない
		assetName = assetName.ToLower();

		Debug.Log(assetName); ;

		if (!assetBundlelistM.ContainsKey(assetName))
		{
			Debug.LogError("No AssetBundle:" + assetName);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetName];
		string fileName = Path.GetFileNameWithoutExtension(assetName);

		//スプライトを完全一致で探して返す。
		Sprite[] spriteArray = bundle.LoadAssetWithSubAssets<Sprite>(fileName);

		Sprite sprite = Array.Find(spriteArray, item => item.name == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleからSprite画像を抽出する
	/// </summary>
	/// <param name="assetname">アセットバンドルの名前</param>
	/// <returns></returns>
	public Texture GetTextureFromAssetBundle(string assetname)
	{
		if (!assetBundlelistM.ContainsKey(assetname))
		{
			Debug.LogError("No AssetBundle:" + assetname);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetname];
		string fileName = Path.GetFileNameWithoutExtension(assetname);

		//テクスチャを完全一致で探して返す。
		Texture[] spriteArray = bundle.LoadAssetWithSubAssets<Texture>(fileName);

		Texture sprite = Array.Find(spriteArray, item => item.name == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleからPrefabを抽出する
	/// </summary>
	/// <param name="assetname"></param>
	/// <returns></returns>
	public GameObject GetPrefabFromAssetBundle(string assetname)
	{
		if (!assetBundlelistM.ContainsKey(assetname))
		{
			Debug.LogError("No AssetBundle:" + assetname);
			return null;
		}

		string preafabname = Path.GetFileNameWithoutExtension(assetname);

		AssetBundle bundle = assetBundlelistM[assetname];

		AssetBundleRequest req = bundle.LoadAssetAsync(preafabname, typeof(GameObject));

		GameObject go = req.asset as GameObject;

		return go;
	}

	/// <summary>
	/// AssetBundleから"マルチプル"された画像を返す
	/// </summary>
	/// <param name="multiplename">マルチプルファイル名(例：アセットバンドル名_001 )</param>
	/// <param name="assetname">アセットバンドル名</param>
	/// <returns></returns>
	public Sprite GetMultipleSpriteFromAssetBundle(string assetname, string multiplename)
	{
		AssetBundle bundle = assetBundlelistM[assetname];

		Sprite[] spriteArray = bundle.LoadAssetWithSubAssets<Sprite>(assetname);

		Sprite sprite = Array.Find(spriteArray, item => item.name == multiplename);

		Resources.UnloadUnusedAssets();

		return sprite;
	}

	/// <summary>
	/// AssetBundleからAudioClipを抽出する
	/// </summary>
	/// <param name="assetname"></param>
	/// <returns></returns>
	public AudioClip GetAudioClipFromAssetBundle(string assetname)
	{
		if (!assetBundlelistM.ContainsKey(assetname))
		{
			Debug.LogError("No AssetBundle:" + assetname);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetname];
		string fileName = Path.GetFileNameWithoutExtension(assetname);

		//スプライトを完全一致で探して返す。
		AudioClip[] spriteArray = bundle.LoadAssetWithSubAssets<AudioClip>(fileName);

		AudioClip sprite = Array.Find(spriteArray, item => item.name == fileName);

		return sprite;
	}

	/// <summary>
	/// リストに入っているAssetBundleをUnload処理
	/// </summary>
	public void UnLoad()
	{
		foreach (KeyValuePair<string, AssetBundle> pair in assetBundlelistM)
		{
			assetBundlelistM[pair.Key].Unload(false);
		}
		olddatalist.Clear();
		hashList.Clear();
		assetBundlelistM.Clear();
	}

	/// <summary>
	/// AssetBundleからAnimationClipを抽出する
	/// </summary>
	/// <param name="assetname"></param>
	/// <returns></returns>
	public AnimationClip GetAnimationClip(string assetname)
	{
		if (!assetBundlelistM.ContainsKey(assetname))
		{
			Debug.LogError("No AssetBundle:" + assetname);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetname];
		string fileName = Path.GetFileNameWithoutExtension(assetname);

		//マテリアルを完全一致で探して返す。
		AnimationClip[] animationClipArray = bundle.LoadAssetWithSubAssets<AnimationClip>(fileName);

		AnimationClip material = Array.Find(animationClipArray, item => item.name == fileName);

		return material;
	}

	/// <summary>
	/// AssetBundleからSkeletonDataAssetを抽出する
	/// </summary>
	/// <param name="assetName">取り出すAssetBundle名</param>
	/// <returns></returns>
	public SkeletonDataAsset GetSkeletonDataAssetFromAssetBundle(string assetName)
	{
		if (!assetBundlelistM.ContainsKey(assetName))
		{
			Debug.LogError("No AssetBundle:" + assetName);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetName];
		string fileName = Path.GetFileNameWithoutExtension(assetName);

		Debug.Log(fileName);

		//スプライトを完全一致で探して返す。
		SkeletonDataAsset[] spriteArray = bundle.LoadAssetWithSubAssets<SkeletonDataAsset>(fileName);

		SkeletonDataAsset sprite = Array.Find(spriteArray, item => item.name.ToLower() == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleからTextAssetを抽出する
	/// </summary>
	/// <param name="assetName">取り出すAssetBundle名</param>
	/// <returns></returns>
	public TextAsset GetTextAssetFromAssetBundle(string assetName)
	{
		if (!assetBundlelistM.ContainsKey(assetName))
		{
			Debug.LogError("No AssetBundle:" + assetName);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetName];
		string fileName = Path.GetFileNameWithoutExtension(assetName);

		Debug.Log(fileName);

		//スプライトを完全一致で探して返す。
		TextAsset[] spriteArray = bundle.LoadAssetWithSubAssets<TextAsset>(fileName);

		TextAsset sprite = Array.Find(spriteArray, item => item.name.ToLower() == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleからTextAssetのAtlasを抽出する
	/// </summary>
	/// <param name="assetName">取り出すAssetBundle名</param>
	/// <returns></returns>
	public TextAsset GetTextAssetPlusAtlasFromAssetBundle(string assetName)
	{
		if (!assetBundlelistM.ContainsKey(assetName))
		{
			Debug.LogError("No AssetBundle:" + assetName);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetName];
		string fileName = Path.GetFileNameWithoutExtension(assetName);

		fileName += ".atlas";

		Debug.Log(fileName);

		//スプライトを完全一致で探して返す。
		TextAsset[] spriteArray = bundle.LoadAssetWithSubAssets<TextAsset>(fileName);

		TextAsset sprite = Array.Find(spriteArray, item => item.name.ToLower() == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleからDataObjectを抽出する
	/// </summary>
	/// <param name="assetName">取り出すAssetBundle名</param>
	/// <returns></returns>
	public SRData GetScenarioResourceAssetBundle(string assetName)
	{
		if (!assetBundlelistM.ContainsKey(assetName))
		{
			Debug.LogError("No AssetBundle:" + assetName);
			return null;
		}

		AssetBundle bundle = assetBundlelistM[assetName];
		string fileName = Path.GetFileNameWithoutExtension(assetName);

		//スプライトを完全一致で探して返す。
		SRData[] spriteArray = bundle.LoadAssetWithSubAssets<SRData>(fileName);

		SRData sprite = Array.Find(spriteArray, item => item.name == fileName);

		return sprite;
	}

	/* AssetBundleのリソースを所得方法END */

	//csvのAssetBundleのリストのダウンロード
	IEnumerator DownLoadResourcesList()
	{
		string url = BaseURL + "/AssetBundleVersion.csv";
		WWW www = new WWW(url);

		//WWWの完了を待つ
		while (!www.isDone) yield return null;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("ダウンロード失敗");
		}
		else
		{
			//ダウンロードの成功時 
			//ダウンロードしていきます。
			string path = string.Format("{0}/{1}", Application.persistentDataPath, "AssetBundleVersion.csv");
			File.WriteAllBytes(path, www.bytes);

			Debug.Log("了 ");
		}
		yield return null;
	}

	private void SetCsvName()
	{
		AssetBundleVersion = "AndroidAssetBundleVersion.csv";
		new_battle         = "Androidnew_battle.csv";
		AssetBundleVersionAll = "AndroidAssetBundleVersionAll.csv";
		TitleVoice = "AndroidTitleVoice.csv";
	}

	private void SetCsvList()
	{

		//csvファイルをリストに
		List<string> list = new List<string>()
		{
			"AndroidAssetBundleVersion.csv",
			"Androidnew_battle.csv",
			"AndroidAssetBundleVersionAll.csv",
			"AndroidTitleVoice.csv"
		};

		SetCsvFileName(list);
	}

	private void SetCsvFileName(List<string> list)
	{
		foreach (string str in list)
		{
			csvfile.Add(str);
		}
	}

	public IEnumerator Test_DownLoadResourcesList()
	{
		for (int i = 0; i < csvfile.Count; i++)
		{
			string url = BaseURL + "/" + csvfile[i] + "?datetime=" + System.DateTime.Now.ToFileTime();
			WWW www = new WWW(url);
			//WWWの完了を待つ
			while (!www.isDone) yield return null;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("ダウンロード失敗" + url + "  www.error:" + www.error);
			}
			else
			{
				//ダウンロードの成功時 
				//ダウンロードしていきます。
				string path = string.Format("{0}/{1}", Application.persistentDataPath, csvfile[i]);
				File.WriteAllBytes(path, www.bytes);

				Debug.Log("完了 " + url);
			}
		}
		yield return null;
	}

	private bool CheckFileExists()
	{
		bool result = File.Exists(Application.persistentDataPath + "/AssetBundleVersion.csv") ? true : false;
		return result;
	}

	public IEnumerator ConfirmWhetherCsvExists()
	{
		//CSVチェック

		List<string> csvdownload = new List<string>();

		foreach (string name in csvfile)
		{
			csvdownload.Add(name);
		}

		if (csvdownload.Count < 1)
		{
			Debug.Log("csvダウンロードなし");
			yield break;
		}

		foreach (string download in csvdownload)
		{
			//ログインして(ログイン後にバージョンチェックAPIを呼び出すのがベストだが、簡易的にGETで取りに行く)
			string url = BaseURL + "/" + download + "?datetime=" + System.DateTime.Now.ToFileTime();
			WWW www = new WWW(url);
			//WWWの完了を待つ
			while (!www.isDone) yield return null;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("ダウンロード失敗" + url + "  www.error:" + www.error);
			}
			else
			{
				//ダウンロードの成功時 
				//ダウンロードしていきます。
				string path = string.Format("{0}/{1}", Application.persistentDataPath, download);
				File.WriteAllBytes(path, www.bytes);

				Debug.Log("完了 " + url);
			}
		}

		yield return null;
	}


	private bool CheckResourceVersion()
	{
		string serverResourceVersion = "5c3a1410262fe35b2e5df5a595d1e0c";
		string clientResourceVersion = string.Empty;

		StreamReader streamReader;
		streamReader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion.csv");
		clientResourceVersion = streamReader.ReadLine();
		streamReader.Close();

		// もしダウンロードしたアセットバンドルのバージョンが違うならば
		if (clientResourceVersion != serverResourceVersion)
		{
			Debug.Log("バージョン異なる" + clientResourceVersion);
			return true;
		}
		else
		{
			Debug.Log("バージョン同じ" + clientResourceVersion);
			return false;
		}
	}

	//csvのAssetBundleのリストのダウンロード
	IEnumerator DownLoadNewResourcesList()
	{
		string url = BaseURL + "/AssetBundleVersion.csv";
		WWW www = new WWW(url);

		//WWWの完了を待つ
		while (!www.isDone) yield return null;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("ダウンロード失敗");
		}
		else
		{
			//ダウンロードの成功時 
			//ダウンロードしていきます。
			string path = string.Format("{0}/{1}", Application.streamingAssetsPath, "AssetBundleVersion2.csv");
			File.WriteAllBytes(path, www.bytes);

			Debug.Log("了 ");
		}
		yield return null;
	}

	//csvファイルを開いてIDと名前のList配列内に入れていく
	IEnumerator NewDataList()
	{
		StreamReader reader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion.csv");

		reader.ReadLine();
		while (reader.Peek() > -1)
		{
			string line = reader.ReadLine();
			string[] value = line.Split(',');//csvのデーター

			string file = ((string)value[0]).ToString();
			string hash = ((string)value[1]).ToString();

			AddData(newdatalist, file, hash);
		}
		foreach (string key in newdatalist.Keys)
		{
			AddRequireList(((string)key).ToString());
		}

		yield return null;
	}

	//csvファイルを開いてIDと名前のList配列内に入れていく
	IEnumerator OldDataList()
	{
		//csvの行数を数える
		int maxcnt = 0;
		using (StreamReader countReader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion.csv"))
		{
			countReader.ReadLine();
			while (countReader.Peek() != -1)
			{
				countReader.ReadLine();
				maxcnt++;
			}
		}
		int readcnt = 0;

		StreamReader reader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion.csv");

		reader.ReadLine();
		while (reader.Peek() > -1)
		{
			string line = reader.ReadLine();
			string[] value = line.Split(',');//csvのデーター

			string file = ((string)value[0]).ToString();
			string hash = ((string)value[1]).ToString();

			if (readcnt < maxcnt / 3)
			{
				AddData(olddatalist, file, hash);
			}
			else if (readcnt <= maxcnt / 3 * 2)
			{
				AddData(olddatalist2, file, hash);
			}
			else
			{
				AddData(olddatalist3, file, hash);
			}

			readcnt++;
		}

		reader.Close();

		yield return null;
	}

	IEnumerator OldDataList2()
	{
		StreamReader reader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion2.csv");

		reader.ReadLine();
		while (reader.Peek() > -1)
		{
			string line = reader.ReadLine();
			string[] value = line.Split(',');//csvのデーター

			string file = ((string)value[0]).ToString();
			string hash = ((string)value[1]).ToString();

			AddData(olddatalist2, file, hash);
		}

		reader.Close();

		yield return null;
	}

	IEnumerator OldDataList3()
	{
		StreamReader reader = new StreamReader(Application.persistentDataPath + "/AssetBundleVersion3.csv");

		reader.ReadLine();
		while (reader.Peek() > -1)
		{
			string line = reader.ReadLine();
			string[] value = line.Split(',');//csvのデーター

			string file = ((string)value[0]).ToString();
			string hash = ((string)value[1]).ToString();

			AddData(olddatalist3, file, hash);
		}

		reader.Close();

		yield return null;
	}

	private void AddData(Dictionary<string, string> list, string abname, string hash)
	{
		list.Add(abname, hash);
	}

	IEnumerator CheckList()
	{
		foreach (KeyValuePair<string, string> pair in olddatalist)
		{
			int genzai = 0;
			char hash;
			foreach (char c in pair.Value)
			{
				hash = c;
				if (genzai != 0)
				{
					if (newdatalist.ContainsValue(pair.Value))
					{
						newdatalist.Remove(pair.Key);
					}
				}
				genzai++;
			}
		}

		Debug.Log("======  チェック終了  ===========");
		Debug.Log(olddatalist.Count);
		Debug.Log(newdatalist.Count);

		foreach (KeyValuePair<string, string> pair in newdatalist)
		{
			int genzai = 0;
			char hash;
			string sss = pair.Value;
			foreach (char c in sss)
			{
				hash = c;
				if (genzai != 0)
				{
					Debug.Log(pair.Key + "  = " + hash);
				}
				genzai++;
			}
		}
		yield return null;
	}

	//Listが終わったら呼ばれる
	//アクセス先（iOSかAndroidか）
	public string AccessPath()
	{
		string path = string.Empty;

		path = BaseURL + "/" + accessfile + "/";

		return path;
	}

	private IEnumerator DownLoadAssetBundle_old()
	{	
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist)
		{
			if (olddatalist.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{

				string url = AccessPath() + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist.Add(pair.Key, bundle);
			www.Dispose();

#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}

	private IEnumerator SetOldRewuirelist()
	{
		foreach (KeyValuePair<string, string> pair in olddatalist)
		{
			requirelist.Add(pair.Key);
		}
		yield return null;
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old2()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist2)
		{
			if (olddatalist2.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist2.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist2.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist2.Add(pair.Key, bundle);
			www.Dispose();
#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old3()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist3)
		{
			if (olddatalist3.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist3.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist3.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist3.Add(pair.Key, bundle);
			www.Dispose();
#endif

				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old4()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist4)
		{
			if (olddatalist4.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist4.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist4.Add(pair.Key, bundle);
			www.Dispose();
#else
				IEnumerator SC = DownloadTypeCheck(url, pair.Value);
				Coroutine coro = StartCoroutine(SC);

				yield return coro;

				yield return null;

				WWW www = (WWW)SC.Current;

				/* nullな場合はダウンロードで止まっている。 */
				yield return www;

				while (!www.isDone)
				{
					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
					}
					yield return null;
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				AssetBundle bundle = www.assetBundle;

				if (bundle != null)
					assetBundlelist4.Add(pair.Key, bundle);
				www.Dispose();
#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
			}
		}
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old5()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist5)
		{
			if (olddatalist5.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist5.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist5.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist5.Add(pair.Key, bundle);
			www.Dispose();
#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old6()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist6)
		{
			if (olddatalist6.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist6.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist6.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist6.Add(pair.Key, bundle);
			www.Dispose();
#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}

	// リストの中から条件を満たしたものをダウンロードする
	private IEnumerator DownLoadAssetBundle_old7()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in olddatalist7)
		{
			if (olddatalist7.ContainsKey(pair.Key) == true && (!assetBundlelistM.ContainsKey(pair.Key)))
			{
				string url = AccessPath() + "/" + pair.Key;

#if UNITY_IPHONE
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist7.Add(pair.Key, bundle);
			www.Dispose();
#elif UNITY_ANDROID
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

			yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
			yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist7.Add(pair.Key, bundle);
			www.Dispose();
#else
			IEnumerator SC = DownloadTypeCheck(url, pair.Value);
			Coroutine coro = StartCoroutine(SC);

			yield return coro;

				yield return null;

			WWW www = (WWW)SC.Current;

			/* nullな場合はダウンロードで止まっている。 */
				yield return www;

			while (!www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
			}
			AssetBundle bundle = www.assetBundle;

			if (bundle != null)
				assetBundlelist7.Add(pair.Key, bundle);
			www.Dispose();
#endif
				//ダウンロードの進捗を表示用に格納しておく(これがないと進捗が0%から一気に100%に跳ね上がる)
				nowLoadCount++;
				Debug.Log("old " + pair.Key);
			}
		}
	}


	private void QQQ(string csvfilename)
	{
		queue.Enqueue(csvfilename);
	}

	public void Test_setcsvname(string csvname)
	{
		/*  
		 *      webからダウンロードしてる間にキーが追加される時があるので、
		 *　　　キーが存在していたらスルーする処理を追加
		 */

		if (testcsv.ContainsKey(csvname))
		{
			return;
		}

		testcsv.Add(csvname, 0);
	}

	//行数をキーそれぞれ数える
	public IEnumerator Test_gyouCnt()
	{
		List<string> keyList = new List<string>(testcsv.Keys);

		foreach (string key in keyList)
		{
			int count = 0;
			//csvの行数を数える
			using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + key))
			{
				reader.ReadLine();
				while (reader.Peek() != -1)
				{
					reader.ReadLine();
					count++;
				}

				testcsv[key] = count;
			}
		}
		yield return null;
	}

	private int Test_GetCntDLResources()
	{
		int allcount = 0;

		foreach (var kvp in testcsv)
		{
			allcount = allcount + kvp.Value;
		}

		return allcount;
	}

	public IEnumerator Test_OldDataList()
	{
		foreach (KeyValuePair<string, int> pair in new List<KeyValuePair<string, int>>(testcsv))
		{
			int readcnt = 0;

			StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + pair.Key);

			reader.ReadLine();
			while (reader.Peek() > -1)
			{
				string line = reader.ReadLine();
				string[] value = line.Split(',');//csvのデーター

				string file = ((string)value[0]).ToString();
				string hash = ((string)value[1]).ToString();

				//ここで撮ってきたリストカードか選択画面か
				if (!file.Contains("card_l") && Check(pair.Key, file))
				{
					if (readcnt < (pair.Value / 7))
					{
						AddData(olddatalist, file, hash);
					}
					else if (readcnt <= (pair.Value / 7) * 2)
					{
						AddData(olddatalist2, file, hash);
					}
					else if (readcnt <= (pair.Value / 7) * 3)
					{
						AddData(olddatalist3, file, hash);
					}
					else if (readcnt <= (pair.Value / 7) * 4)
					{
						AddData(olddatalist4, file, hash);
					}
					else if (readcnt <= (pair.Value / 7) * 5)
					{
						AddData(olddatalist5, file, hash);
					}
					else if (readcnt <= (pair.Value / 7) * 6)
					{
						AddData(olddatalist6, file, hash);
					}
					else
					{
						AddData(olddatalist7, file, hash);
					}

					readcnt++;
				}
			}
			reader.Close();

			yield return StartCoroutine(Hoge());

			yield return StartCoroutine(Copy2(pair.Key));

			LoadListClear();
		}
		olddatalist.Clear();
		olddatalist2.Clear();
		olddatalist3.Clear();
		olddatalist4.Clear();
		olddatalist5.Clear();
		olddatalist6.Clear();
		olddatalist7.Clear();
		testcsv.Clear();

		yield return null;
	}

	//csvが保存しているbundleデータのチェック
	private bool Check(string csvfile, string assetbundlename)
	{
		//csvが保存しているbundleデータのチェック
		bool result = false;
		// もしassetbundleが存在していなかったら
		if (!assetBundlelistM.ContainsKey(assetbundlename))
		{
			result = true;
		}

		return result;
	}

	//コルーチン走らせてる処理
	public IEnumerator Hoge()
	{
		StartCoroutine(Start0());
		StartCoroutine(Start2());
		StartCoroutine(Start3());
		StartCoroutine(Start4());
		StartCoroutine(Start5());
		StartCoroutine(Start6());
		StartCoroutine(Start7());



		bool isLoop = true;
		while (isLoop)
		{
			if (isDlcheck1 && isDlcheck2 && isDlcheck3 && isDlcheck4 && isDlcheck5 && isDlcheck6 && isDlcheck7)
			{
				isLoop = false;
			}
			else
			{
				yield return new WaitForSeconds(0.01f);
			}
		}

		isDlcheck1 = false;
		isDlcheck2 = false;
		isDlcheck3 = false;
		isDlcheck4 = false;
		isDlcheck5 = false;
		isDlcheck6 = false;
		isDlcheck7 = false;

		yield return null;
	}

	//アセットバンドルをコピーしてる
	public IEnumerator Copy2(string m)
	{
		var result = assetBundlelist.Concat(assetBundlelist2).ToDictionary(x => x.Key, x => x.Value);
		var result2 = result.Concat(assetBundlelist3).ToDictionary(x => x.Key, x => x.Value);
		var result3 = result2.Concat(assetBundlelist4).ToDictionary(x => x.Key, x => x.Value);
		var result4 = result3.Concat(assetBundlelist5).ToDictionary(x => x.Key, x => x.Value);
		var result5 = result4.Concat(assetBundlelist6).ToDictionary(x => x.Key, x => x.Value);
		var result6 = result5.Concat(assetBundlelist7).ToDictionary(x => x.Key, x => x.Value);


		assetBundlelist = result6;
		assetBundlelistM = assetBundlelistM.Concat(assetBundlelist).ToDictionary(x => x.Key, x => x.Value);
		yield return null;
	}

	public void Test_UnLoad(Dictionary<string, AssetBundle> list)
	{
		foreach (KeyValuePair<string, AssetBundle> pair in list)
		{
			list[pair.Key].Unload(true);
			assetBundlelistM.Remove(pair.Key);
		}
		list.Clear();
	}

	/// <summary>
	/// アセットバンドルの破棄
	/// </summary>
	public void Clear(Dictionary<string, AssetBundle> list)
	{
		assetBundlelistM.Clear();
		list.Clear();
	}

	/// <summary>
	/// 子供リストクリアー
	/// </summary>
	private void LoadListClear()
	{
		UnLoad2(assetBundlelist);
		UnLoad2(assetBundlelist2);
		UnLoad2(assetBundlelist3);
		UnLoad2(assetBundlelist4);
		UnLoad2(assetBundlelist5);
		UnLoad2(assetBundlelist6);
		UnLoad2(assetBundlelist7);
	}

	private void UnLoad2(Dictionary<string, AssetBundle> list)
	{
		list.Clear();
	}

	/// <summary>
	/// リソースのダウンロード
	/// </summary>
	/// <returns></returns>
	public IEnumerator ResourceDownLoad()
	{
		if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() != ScreenName.Title)
		{
			AssetBundleManger.instance.jj.SetActive(true);
		}

		yield return StartCoroutine(SplitDLList());

		yield return StartCoroutine(Hoge());

		foreach (KeyValuePair<string, int> pair in new List<KeyValuePair<string, int>>(testcsv))
		{
			if (!assetBundlelistM.ContainsKey(pair.Key))
			{
				yield return StartCoroutine(Copy2(pair.Key));
			}
		}
		LoadListClear();

		olddatalist.Clear();
		olddatalist2.Clear();
		olddatalist3.Clear();
		olddatalist4.Clear();
		olddatalist5.Clear();
		olddatalist6.Clear();
		olddatalist7.Clear();
		testcsv.Clear();

		AssetBundleManger.instance.jj.SetActive(false);


		yield return null;
	}

	private IEnumerator SplitDLList()
	{
		int Cnt = 0;

		Debug.Log("<color=red>Resource</color>" + testcsv.Count.ToString());
		foreach (KeyValuePair<string, int> pair in testcsv)
		{
			if (!assetBundlelistM.ContainsKey(pair.Key))
			{
				if (Cnt < (testcsv.Count / 7))
				{
					AddData(olddatalist, pair.Key, GetHash(pair.Key));
				}
				else if (Cnt <= (testcsv.Count / 7) * 2)
				{
					AddData(olddatalist2, pair.Key, GetHash(pair.Key));
				}
				else if (Cnt <= (testcsv.Count / 7) * 3)
				{
					AddData(olddatalist3, pair.Key, GetHash(pair.Key));
				}
				else if (Cnt <= (testcsv.Count / 7) * 4)
				{
					AddData(olddatalist4, pair.Key, GetHash(pair.Key));
				}
				else if (Cnt <= (testcsv.Count / 7) * 5)
				{
					AddData(olddatalist5, pair.Key, GetHash(pair.Key));
				}
				else if (Cnt <= (testcsv.Count / 7) * 6)
				{
					AddData(olddatalist6, pair.Key, GetHash(pair.Key));
				}
				else
				{
					AddData(olddatalist7, pair.Key, GetHash(pair.Key));
				}
			}

			Cnt++;
		}
        
		Debug.Log("<color=red>Resource</color>@1 " + olddatalist.Count.ToString() +
											"@2 " +	olddatalist2.Count.ToString() +
											"@3　" + olddatalist3.Count.ToString() +
											"@4　" + olddatalist4.Count.ToString() +
											"@5　" + olddatalist5.Count.ToString() +
											"@6　" + olddatalist6.Count.ToString() +
											"@7　" + olddatalist7.Count.ToString());

		yield return null;
	}

	//マスターリストに該当するファイル名を登録
	public void AddResource(string imgname)
	{
		testcsv.Add(imgname.ToLower(),0);
	}

	/*　マスターリストに該当するファイル名を登録　ここから　*/

	/// <summary>
	/// 自己紹介等のボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public string SeniVoice(int id,SoundManager.VOICETYPE vtype)
	{
		string baseid = SoundManager.instance.IDConversion(id).ToString();

		string Senivoice = string.Empty;

		switch (vtype)
		{
			case SoundManager.VOICETYPE.BATTLE:
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE], 0, 0));
				break;
			case SoundManager.VOICETYPE.SCENARIO:
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.SCENARIO], 0, 0));
				break;
			case SoundManager.VOICETYPE.SHOP:	
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.SHOP], 0, 0));
				break;
			case SoundManager.VOICETYPE.REINFORCEMENT2:
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.REINFORCEMENT2], 0, 0));
				break;
			case SoundManager.VOICETYPE.MEMBER:
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.MEMBER], 0, 0));
				break;
			case SoundManager.VOICETYPE.MENU:
				Senivoice = string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.MENU], 0, 0));
				break;
		}
		return Senivoice;
	}

	/// <summary>
	/// 自己紹介等のボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator InroductionResourceList(int id) {
		string baseid = SoundManager.instance.IDConversion(id);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.SELF_INTRODUCTION], 0, 0)),0);
		yield return null;
	}

	/// <summary>
	/// 塔の編成画面で使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator EditResourceList(int uniqueId) {
		UserCard uc = Singleton<UserData>.instance.GetCardkById(uniqueId);
		string baseid = SoundManager.instance.IDConversion(uc.partnerId);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.EDIT], 0, 0)),0);
		yield return null;
	}
	/// <summary>
	/// 塔の強化画面で使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator StrengthenResourceList(int uniqueId) {
		string baseid = SoundManager.instance.IDConversion((uniqueId));
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.REINFORCEMENT], 0, 0)),0);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid +  SoundManager.instance.voicelist[SoundManager.VOICETYPE.LVUP], 0, 0)),0);
		yield return null;
	}
	/// <summary>
	/// 塔の進化画面で使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator EvolutionResourceList(int  uniqueId) {
		string baseid = SoundManager.instance.IDConversion(uniqueId);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.EVOLUTION], 0, 0)),0);
		Debug.LogWarning("進化ボイス " + baseid);
		yield return null;
	}
	/// <summary>
	/// 塔の育成画面で使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator GrowVoiceResourceList(int uniqueId) {
		string baseid = SoundManager.instance.IDConversion(uniqueId);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.EVOLUTION], 0, 0)),0);
		yield return null;
	}
	/// <summary>
	/// 塔の限界突破画面で使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	public IEnumerator LimitBreakVoiceResourceList(int  id) {
		UserCard uc = Singleton<UserData>.instance.GetCardkByCardId(id);
		string baseid = SoundManager.instance.IDConversion(uc.partnerId);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.LIMITBREAK], 0, 0)),0);
		Debug.Log(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.LIMITBREAK], 0, 0));
		yield return null;
	}
	/// <summary>
	/// 塔のボイスリソースを登録
	/// </summary>
    /// <param name="voiceType"></param>
	/// <param name="id"></param>
	public IEnumerator coVoiceDownload(SoundManager.VOICETYPE voiceType,int characterId,System.Action action = null) {
		string baseid = SoundManager.instance.IDConversion(characterId);
		testcsv.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[voiceType], 0, 0)), 0);

		//ダウンロードが完了してから実行する
		yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());

		if (action != null)
		{
			action();
		}
		yield return 0;
	}

	/// <summary>
	/// アセットバンドルのダウンロードを行う(リストが大体５以下で呼ぶ事)
	/// </summary>
	/// <param name="assetBundleName"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public IEnumerator coAssetBundleDownload(string assetBundleName,System.Action action = null)
	{
		testcsv.Add(assetBundleName, 0);

		//ダウンロードが完了してから実行する
		yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());

		if (action != null)
		{
			action();
		}
		yield return 0;
	}

	/// <summary>
	/// アセットバンドルのダウンロードを行う(リストが大体５以下で呼ぶ事)
	/// </summary>
	/// <param name="assetBundleName"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	public IEnumerator coListAssetBundleDownload(List<string> assetBundleName, System.Action action = null)
	{
		foreach (string name in assetBundleName)
		{
			testcsv.Add(name.ToLower(), 0);
		}

		//ダウンロードが完了してから実行する
		yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());

		if (action != null)
		{
			action();
		}
		yield return 0;
	}

	/// <summary>
	/// シナリオで使用するボイスリソースを登録
	/// </summary>
	/// <param name="listareaid"></param>
	public IEnumerator ScenarioResource(List<int> listareaid)
	{
		foreach (int id in listareaid)
		{
			BattleArea area = Singleton<MasterData>.instance.GetBattleAreaById(id);
			if (area != null && !testcsv.ContainsKey(area.image2))
			{
				testcsv.Add(area.image2, 0);
			}
		}
		yield return null;
	}

	public IEnumerator PostItResourceAdd(string AssetBundleName)
	{
		testcsv.Add(AssetBundleName, 0);

		yield return null;
	}

	/// <summary>
	/// バトルで使用するボイスリソースを登録
	/// カードを変更したときも必要となるので、随時ダウンロードしている。
	/// </summary>
	public IEnumerator BattleResourceList()
	{
		List<string> testDLlist = new List<string>();

		UserDeck deck = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck];

		foreach (int uniqueid in deck.cards)
		{
			if (uniqueid != 0)
			{
				UserCard uc = Singleton<UserData>.instance.GetCardkById(uniqueid);

				Debug.Log("uc.partnerIduc.partnerIduc.partnerIduc.partnerIduc.partnerIduc.partnerIduc.partnerIduc.partnerIdv:" + uc.partnerId);

				Character c = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId);

				testDLlist.AddRange(BattleResource(c.resourceId));
				testDLlist.AddRange(BattleVoice(uc.partnerId));
			}
		}

		testDLlist.AddRange(BattlePlayerVoice());

		for (int n = 0; n < testDLlist.Count; n++)
		{
			if (!testcsv.ContainsKey(testDLlist[n].ToString())) {
				testcsv.Add(testDLlist[n].ToString(), 0);
			}
		}

		yield return null;
	}

	/// <summary>
	/// レイド主人公以外に使用するリソースを登録
	/// </summary>
	public IEnumerator RaidCharacterBattleResourceList()
	{
		List<string> testDLlist = new List<string>();

		foreach (Character c in Singleton<MasterData>.instance.characters)
		{
			if (!c.isPlayer)
			{
				testDLlist.AddRange(RaidBattleResource(c.resourceId));
				testDLlist.AddRange(RaidBattleVoice(c.id));
			}
		}

		//集めたテキストデータを追加する

		for (int n = 0; n < testDLlist.Count; n++)
		{
			if (!testcsv.ContainsKey(testDLlist[n].ToString()))
			{
				testcsv.Add(testDLlist[n].ToString(), 0);
			}
		}

		yield return null;
	}

	/// <summary>
	/// バトルの敵リソースを登録
	/// </summary>
	/// <param name="enemyDLList"></param>
	public IEnumerator BattleEnemyResourceData(List<string> enemyDLList)
	{
		foreach (string key in enemyDLList)
		{
			testcsv.Add(key, 0);
			testcsv.Add(string.Format("{0}_json", key), 0);
			testcsv.Add(string.Format("{0}.atlas", key), 0);
		}
		yield return null;
	}

	/// <summary>
	/// バトルで使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	private List<string> BattleVoice(int id)
	{
		List<string> list = new List<string>();
		string baseid = SoundManager.instance.IDConversion(id).ToString();

		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_ATTACK1], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_ATTACK2], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_CRITICAL], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_DAMAGE1], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_DAMAGE2], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_SKILL1], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_SKILL2], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_START], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_MUTATION_SKILL], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_WIN], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_LOSE], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_OUT], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_IN], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_DAMAGE_CUT], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_MUTATION_CUT], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_PROTECT], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_RESULT], 0, 0)));
		
		return list;
	}

	/// <summary>
	/// バトルで使用するボイスリソースを登録
	/// </summary>
	private List<string> BattlePlayerVoice()
	{
		List<string> list = new List<string>();

		list.Add("voice/00_08_0010");
		
		return list;
	}

	/// <summary>
	/// バトルで使用するリソースを登録
	/// 1パーティ枠のユニットにのみ使用する
	/// </summary>
	/// <param name="id">キャラクターリソース名</param>
	private List<string> BattleResource(int id)
	{
		List<string> list = new List<string>();

		//Spineリソース名を作る
		int num = id - Define.CONVERTION_CHAR_ID;
		string n;

		if (num < 10)
		{
			n = string.Format("0{0}", num);
		}
		else
		{
			n = num.ToString();
		}

		//表情
		list.Add(string.Format("partner/face/chara_face_{0}", id));
		list.Add(string.Format("partner/face/chara_face_{0}_m", id));
		//追放カットイン
		list.Add(string.Format("partner/damagecutin/chara_cutin_damage_{0}", id));
		//変身カットイン
		list.Add(string.Format("partner/mutationcutin/chara_cutin_mutation_{0}", id));

		//スキルカットイン
		list.Add(string.Format("partner/skillcutin/chara_cutin_{0}", id));

		//変身スキルカットイン
		list.Add(string.Format("partner/skillcutin/chara_cutin_mutation_skill_{0}", id));

		//通常Spine
		list.Add(string.Format("spine/character/normal/{0}/{0}_character", n));
		list.Add(string.Format("spine/character/normal/{0}/{0}_character_json", n));
		list.Add(string.Format("spine/character/normal/{0}/{0}_character.atlas", n));
		//変身Spine
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character", n));
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character_json", n));
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character.atlas", n));
		
		return list;
	}

	/// <summary>
	/// バトルで使用するボイスリソースを登録
	/// </summary>
	/// <param name="id"></param>
	private List<string> RaidBattleVoice(int id)
	{
		List<string> list = new List<string>();
		string baseid = SoundManager.instance.IDConversion(id).ToString();
		
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_SKILL1], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_SKILL2], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_MUTATION_SKILL], 0, 0)));
		list.Add(string.Format(SoundManager.instance.CreatePass2(baseid + SoundManager.instance.voicelist[SoundManager.VOICETYPE.BATTLE_RESULT], 0, 0)));
		
		return list;
	}

	/// <summary>
	/// バトルで使用するリソースを登録
	/// </summary>
	/// <param name="id">キャラクターリソース名</param>
	private List<string> RaidBattleResource(int id)
	{
		List<string> list = new List<string>();

		//Spineリソース名を作る
		int num = id - Define.CONVERTION_CHAR_ID;
		string n;

		if (num < 10)
		{
			n = string.Format("0{0}", num);
		}
		else
		{
			n = num.ToString();
		}
		
		//スキルカットイン
		list.Add(string.Format("partner/skillcutin/chara_cutin_{0}", id));

		//変身スキルカットイン
		list.Add(string.Format("partner/skillcutin/chara_cutin_mutation_skill_{0}", id));

		//通常Spine
		list.Add(string.Format("spine/character/normal/{0}/{0}_character", n));
		list.Add(string.Format("spine/character/normal/{0}/{0}_character_json", n));
		list.Add(string.Format("spine/character/normal/{0}/{0}_character.atlas", n));
		//変身Spine
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character", n));
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character_json", n));
		list.Add(string.Format("spine/character/mutation/{0}/{0}_mu_character.atlas", n));
		
		return list;
	}

	/*　マスターリストに該当するファイル名を登録　ここまで　*/

	//csvファイルを開いてIDと名前のList配列内に入れていく
	public IEnumerator GetHashList()
	{
		using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + AssetBundleVersionAll))
		{
			hashList.Clear();
			string title = reader.ReadLine();

			Debug.Log("title:" + title);

			while (reader.Peek() > -1)
			{
				string line = reader.ReadLine();

				string[] value = line.Split(',');//csvのデーター
				string file = ((string)value[0]).ToString();
				string hash = ((string)value[1]).ToString();

				if (!hashList.ContainsKey(file))
				{
					hashList.Add(file, hash);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// ハッシュ値を探す
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public string GetHash(string path)
	{
		path = path.ToLower();

		string hash = string.Empty;

		if (hashList.TryGetValue(path, out hash))
		{
			Debug.Log("GetHash path: " + path + "   hash:" + hash);
		}
		else
		{
			Debug.LogError("No Path: " + path);	
		}
		return hash;
	}

	/*　付け替えボイス用ここから　*/

	//マスターリストに該当するファイル名を登録
	public void AddVoiceResource(string imgname)
	{
		if (mLoadingVoiceList.ContainsKey(imgname.ToLower()))
		{
			return;
		}
		System.Random rand = new System.Random();
		int ii = rand.Next(0, 1000);	
		mLoadingVoiceList.Add(imgname.ToLower(), ii.ToString());
	}
	
	// リストの中から条件を満たしたものをダウンロードするよ
	public IEnumerator DownLoadVoiceAssetBundle()
	{
		while (!Caching.ready) { yield return null; }

		foreach (KeyValuePair<string, string> pair in mLoadingVoiceList)
		{
			if (!mLoadingVoiceList.ContainsKey(pair.Key)) {
				continue;
			}
			if (mLoadingVoice.ContainsKey(pair.Key)) {
				continue;
			}
			
				string url = AccessPath() + "/" + pair.Key;

				//キャッシュ化をしているか確認する
				IEnumerator SC = DownloadTypeCheck(url, pair.Value);
				Coroutine coro = StartCoroutine(SC);

				yield return coro;

				yield return null;

				WWW www = (WWW)SC.Current;

				yield return www;

				while (!www.isDone)
				{
					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
					}
					yield return null;
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("URL:" + url + "    " + pair.Key + ":ダウンロードエラー " + www.error);
				}

				AssetBundle bundle = www.assetBundle;

				if (bundle != null)
					mLoadingVoice.Add(pair.Key, bundle);

				
				www.Dispose();
		}
	}

	/*　付け替えボイス用ここまで　*/

	/// <summary>
	/// AssetBundleからAudioClipを抽出する
	/// </summary>
	/// <param name="assetname"></param>
	/// <returns></returns>
	public AudioClip GetAudioClipFromAssetBundleVoice(string assetname)
	{
		if (!mLoadingVoice.ContainsKey(assetname))
		{
			Debug.LogError("No AssetBundle:" + assetname);
			return null;
		}

		AssetBundle bundle = mLoadingVoice[assetname];
		string fileName = Path.GetFileNameWithoutExtension(assetname);

		//スプライトを完全一致で探して返す。
		AudioClip[] spriteArray = bundle.LoadAssetWithSubAssets<AudioClip>(fileName);

		AudioClip sprite = Array.Find(spriteArray, item => item.name == fileName);

		return sprite;
	}

	/// <summary>
	/// AssetBundleの破棄
	/// </summary>
	public void LoadingVoiceUnLoad()
	{
		foreach (KeyValuePair<string, AssetBundle> pair in mLoadingVoice)
		{
			mLoadingVoice[pair.Key].Unload(false);
		}
		mLoadingVoiceList.Clear();
		mLoadingVoice.Clear();
	}
}
