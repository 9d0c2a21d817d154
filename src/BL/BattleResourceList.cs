/*
 * Resolves battle assets for characters and enemies: icon sprites by resource path, blood
 * materials by name from the serialized lists, and Spine skeleton data through the asset bundle
 * manager. Each method stands alone. It turns an id into a path or name by subtracting a fixed
 * offset and formatting the result, so there is no call order or shared state beyond the
 * serialized lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BL
{
	public class BattleResourceList : MonoBehaviour
	{
		/// <summary>
		/// Each value selects a file-name suffix in GetCharaIconSprite; NORMAL_HIGH uses no suffix
		/// and MUTATION_HIGH uses _m.
		/// </summary>
		public enum CharaIconType
		{
			NORMAL_HIGH = 0,
			NORMAL_LOW,
			MUTATION_HIGH,
			MUTATION_LOW,
			NORMAL_MIDDLE,
			MUTATION_MIDDLE,
		}

		// ブラッド
		[SerializeField] List<Material> bloodMaterial02;
		[SerializeField] List<Material> bloodMaterial03;
		[SerializeField] List<Material> bloodMaterial06;

		// キャラクター
		[SerializeField] List<Spine.Unity.SkeletonDataAsset> characterSkeletonDataAsset;
		[SerializeField] List<Spine.Unity.SkeletonDataAsset> characterMutationSkeletonDataAsset;


		#region パブリック関数

		/// <summary>
		/// キャラのアイコンを取得する
		/// </summary>
		public Sprite GetCharaIconSprite(int charaId, CharaIconType charaIconType)
		{
			Sprite sprite = null;
			string sufix = string.Empty;
			switch (charaIconType)
			{
				case CharaIconType.NORMAL_HIGH:
					sufix = string.Empty;
					break;
				case CharaIconType.NORMAL_LOW:
					sufix = "_low";
					break;
				case CharaIconType.MUTATION_HIGH:
					sufix = "_m";
					break;
				case CharaIconType.MUTATION_LOW:
					sufix = "_m_low";
					break;
				case CharaIconType.NORMAL_MIDDLE:
					sufix = "_middle";
					break;
				case CharaIconType.MUTATION_MIDDLE:
					sufix = "_m_middle";
					break;
				default:
					break;
			}
			// The offset id is padded to at least two digits before the suffix is added, e.g. a
			// result of 5 with NORMAL_LOW gives Textures/Character/Battle/chara_icon_05_low; a
			// value outside the switch keeps the empty suffix.
			sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}{1}", charaId - 13101000, sufix));
			return sprite;
		}

		public Material GetBloodMaterial(int charaId, int state, bool isMutation)
		{
			Material material = null;

			// Only case 6 with isMutation set reads bloodMaterial02; every other combination reads
			// bloodMaterial03. FirstOrDefault returns null when no material has the expected name,
			// such as blood_03_04 for state 4.
			charaId -= 13100999;

			switch (charaId)
			{
				case 6:
					if (isMutation)
					{
						material = bloodMaterial02.FirstOrDefault(elem => elem.name == string.Format("blood_utugi_{0:D2}", state));
					}
					else
					{
						material = bloodMaterial03.FirstOrDefault(elem => elem.name == string.Format("blood_03_{0:D2}", state));
					}
					break;
				default:
					material = bloodMaterial03.FirstOrDefault(elem => elem.name == string.Format("blood_03_{0:D2}", state));
					break;
			}

			return material;
		}

		public Spine.Unity.SkeletonDataAsset GetCharacterSkeletonDataAsset(int charaId, bool isMutation = false)
		{
			Spine.Unity.SkeletonDataAsset sda = null;

			if(charaId < 2)
            {
				return null;
            }

			int id = charaId - Define.CONVERTION_CHAR_ID;

			// Ids under 10 get a leading zero, e.g. 7 becomes 07 and the normal path
			// spine/character/normal/07/07_character_skeletondata; mutation paths use the mutation
			// folder and an _mu_ file name.
			string resourceId = id < 10 ? string.Format("0{0}", id) : id.ToString();

			if (!isMutation)
			{
				string resourcePath = string.Format("spine/character/normal/{0}/{0}_character_skeletondata", resourceId);

				sda = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSkeletonDataAssetFromAssetBundle(resourcePath);

			}
			else
			{
				string resourcePath = string.Format("spine/character/mutation/{0}/{0}_mu_character_skeletondata", resourceId);

				sda = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSkeletonDataAssetFromAssetBundle(resourcePath);
			}

			return sda;
		}

        public Spine.Unity.SkeletonDataAsset GetEnemySkeletonDataAsset(Wave wave, bool isFinal)
		{
			Spine.Unity.SkeletonDataAsset sda = null;
			string resourcePath = "spine/enemy/0001/0001_enemy_skeletondata";

            // Only the file name of wave.image is used, without folder or extension, so foo.png
            // gives spine/monster/foo/foo_skeletondata.
            string val = Path.GetFileNameWithoutExtension(wave.image);

            resourcePath = string.Format("spine/monster/{0}/{1}_skeletondata", val, val);

            if (!string.IsNullOrEmpty(resourcePath))
            {
				sda = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSkeletonDataAssetFromAssetBundle(resourcePath);
			}

			return sda;
		}
		#endregion
	}
}
