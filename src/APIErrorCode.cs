/// <summary>
/// 通信エラーコード(info.error_code)。TimeOut以降はクライアント側のコード。
/// </summary>
public enum APIErrorCode
{
	/// <summary>
	/// Zero is the only success value. Server codes are grouped by range: single digits, tens for
	/// request checks, twenties for database state, and hundreds for feature-specific failures.
	/// </summary>
	SUCCESS = 0,

	MAINTENANCE = 1,
	APP_VERSION = 2,
	DATA_VERSION = 3,
	DATE_SWITCH = 4,
	TOKEN_VERIFY_CHECK = 5,

	VALIDATION = 10,
	CONSISTENCY = 11,
	REQUEST_DATA_INVALID = 12,

	DB_DATA_NOTHING = 20,
	DB_DATA_ALREADY = 21,
	DB_DATA_UPDATE = 22,

	ERROR__LOGIN_DMM_CONNECT_ID__FAIL = 100,
	ERROR__LOGIN_ID_PAUSED__FAIL = 101,
	ERROR__PARTNER_TREE_FAIL = 200,
	ERROR__SHOP_CHARGE_CASH__SHORTAGE_DMM_POINT = 300,

	// 画面に出すERROR番号(9000:タイムアウト、9002:パースエラー)
	TimeOut = 9000,
	ConnectionError = 9001,
	JsonParseError = 9002,
	Empty = 9003,
}
