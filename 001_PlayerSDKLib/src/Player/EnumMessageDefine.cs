namespace PlayerSDKLib.Player
{
    /// <summary>
    /// Values are implicit and follow declaration order, so inserting or reordering members changes
    /// every later ID.
    /// </summary>
    public enum kxIDD
    {
        /// <summary>
        /// ズームコントロールの制御（標準モード）
        /// "00"(固定)：ズーム停止．
        /// "10"(可変)：Z1･･･Z40．
        /// </summary>
        SetZoomControl, SetZoomControlEX,//Zoom Setting
        /// <summary>
        /// SetZoomControl and SetZoomControlEX share one line but are still separate values, 0 and
        /// 1.
        /// </summary>
        GetZoomControl,
        /// <summary>
        /// フォーカス設定の制御
        /// "00"(固定)：フォーカス停止．
        /// "10"(可変)：-
        /// </summary>
        SetFocus,
        /// <summary>
        /// フォーカス設定の返信値
        /// ”00””00""00”(固定)：（フォーカスは下限近くに設定されています）
        /// “08”(可変)：・・・
        /// “08””00””00”(固定)：（フォーカスは上限近くに設定されています）
        /// </summary>
        GetFocus,
        /// <summary>
        /// アイリスの制御
        /// &12 &13固定
        /// "00""00""00" ：開く
        /// "00""00""0F" ：閉じる
        /// </summary>
        SetIrisOpen,
        GetIrisOpen,
        /// <summary>
        /// AF作動マスキング
        /// "00"(固定)：動作
        /// "10"(固定)：マスク
        /// </summary>
        SetAFSetting,
        /// <summary>
        /// ”00”(固定)：動作
        /// ”10”(固定)：マスク
        /// </summary>
        GetAFSetting,
        /// <summary>
        /// ”00”(固定)
        /// </summary>
        SetAFModeOnePush,
        /// <summary>
        /// 防振設定("&28"(MAN-ID))
        /// ”10”：ON
        /// “20”：OFF
        /// </summary>
        SetVibrationIsolation,
        /// <summary>
        /// ”10”：ON
        /// “20”：OFF
        /// </summary>
        GetVibrationIsolation,
        /// <summary>
        /// AF作動モード設定
        /// “01”：ワンプッシュ（オートパン搭載機以外は使用できません）
        /// “02”：インターバル
        /// “03”：操作2秒OFF
        /// “04”：ズームIN移動
        /// “05”：風向オートパン(オートパン搭載機以外)
        /// </summary>
        SetAFMode,
        /// <summary>
        /// AF作動モード設定の返信値
        /// “01”：ワンプッシュ
        /// “02”：インターバル
        /// “03”：操作2秒OFF
        /// “04”：ズームIN移動
        /// “05”：風向オートパン
        /// “06”：時間指定オートパン
        /// “07”：６０度オートパン
        /// “08”：設定パン・チルト位置オートパン
        /// “09”：定期的動作
        /// “29”：手動
        /// </summary>
        GetAFMode,
        /// <summary>
        /// AF作動検出範囲設定
        /// “00”：FULL
        /// “10”：零(NEAR)
        /// “20”：中(MIDDLE)
        /// “30”：遠(FAR)
        /// </summary>
        SetAFArea,
        /// <summary>
        /// AF作動検出範囲設定の返信値
        /// “00”：FULL
        /// “10”：零
        /// “20”：中
        /// “30”：遠
        /// </summary>
        GetAFArea,
        /// <summary>
        /// AF作動感度設定
        /// “00”：通常
        /// “11”：高
        /// （機種毎でコマンドには関係なく機能できない機種があります）
        /// </summary>
        SetAFSens,
        /// <summary>
        /// AF作動感度設定の返信値
        /// “00”：通常
        /// “11”：高
        /// “12”：屋外指定
        /// （機種毎でコマンドには関係なく機能できない機種があります）
        /// </summary>
        GetAFSens,
        /// <summary>
        /// アイリスの制御
        /// "00""00""00" ：1.4(最大開放)
        /// "00""00""01" ：2.4(テレケース:3.4)
        /// "00""00""02" ：2.8(テレケース:4.0)
        /// "00""00""03" ：4.0(テレケース:5.7)
        /// "00""00""04" ：5.6(テレケース:8.0)
        /// "00""00""05" ：8.0(テレケース:11)
        /// "00""00""06" ：1.1(テレケース:16)
        /// "00""00""07" ：1.6(テレケース:22)
        /// "00""00""08" ：2.2(テレケース:32)
        /// "00""00""09" ：3.3(テレケース:45)
        /// "00""00""0A" ：4.5(テレケース:64)
        /// "00""00""0B" ：6.4(テレケース:90最大絞込み)
        /// "00""00""0C" ：9.0(テレケース:-
        /// "00""00""0D" ：13(テレケース:-)
        /// "00""00""0E" ：18(テレケース:-)
        /// "00""00""0F" ：26(テレケース:-最大絞込み)
        /// </summary>
        SetFnumber,
        GetFnumber,
        /// <summary>
        /// シャッタースピード(AUTO)
        /// &17 &18 固定
        /// "20""00":1/1
        /// "20""89":1/2
        /// "20""B2":1/4
        /// "20""C3":1/8
        /// "20""CD":1/8
        /// "20""D3":1/15
        /// "20""E1":1/30
        /// "20""EB":1/60
        /// "20""F1":1/90
        /// "20""F6":1/100
        /// "20""FB":1/125
        /// "20""FF":1/180
        /// "21""02":1/250
        /// "21""06":1/350
        /// "21""09":1/500
        /// "21""0C":1/750
        /// "21""0E":1/1000 ※1
        /// "21""10":1/1500 ※1
        /// "21""11":1/1750
        /// "21""12":1/2000 ※1
        /// "21""13":1/2500 ※1
        /// "21""14":1/3000
        /// "21""15":1/3500 ※1
        /// "21""16":1/4000
        /// "21""17":1/5000
        /// "21""18":1/6000
        /// "21""19":1/10000 ※1
        /// </summary>
        SetShutterSpeedAuto,
        GetShutterSpeedAuto,
        /// <summary>
        /// シャッタースピード(MANUAL)
        /// </summary>
        SetShutterSpeedManual,
        GetShutterSpeedManual,
        GetShutterSpeedMode,
        /// <summary>
        /// MANUAL値設定
        /// 11DX
        /// 
        /// "00":0dB(AGC OFF)
        /// 
        /// "01":3dB
        /// "02":6dB
        /// "03":9dB
        /// "04":12dB
        /// "05":15dB
        /// "06":18dB
        /// "07":21dB
        /// "08":24dB
        /// "09":Timer
        /// "0A":30dB
        /// "0B":33dB
        /// "0C":36dB
        /// "0D":39dB
        /// "0E":42dB
        /// "0F":SENS-UP
        /// </summary>
        SetGainManual,
        GetGainManual,
        /// <summary>
        /// SENS-UP以外の値でAGCがONになっていれば
        /// "00":0dB(AGC OFF)
        /// "01":3dB
        /// "02":6dB
        /// "03":9dB
        /// "04":12dB
        /// "05":15dB
        /// "06":18dB
        /// "07":21dB
        /// "08":24dB
        /// "09":Timer
        ///　"0A":30dB
        ///　"0B":33dB
        ///　"0C":36dB
        ///　"0D":39dB
        ///　"0E":42dB
        ///　"0F":SENS-UP
        ///　上記の値がtrueとなります
        /// </summary>
        SetGainAGC,
        GetGainAGC,
        GetGainMode,
        /// <summary>
        /// DAY AND NIGHTの制御１
        /// "00"(固定)：自動
        /// "10"(固定)：カラー
        /// "20"(固定)：白黒
        /// "40"(固定)：外部信号
        /// </summary>
        SetDayNightMode,
        GetDayNightMode,
        /// <summary>
        /// DAY AND NIGHTの制御２
        /// "00"(固定)：ｗ/CdS
        /// "10"(固定)：w/o CdS
        /// </summary>
        SetDayNightAuto,
        GetDayNightAuto,
        /// <summary>
        /// 外部トリガー端子の制御
        /// “00”：入力
        /// “01”：出力自動
        /// “10”：出力カラー
        /// “20”：出力白黒
        /// &21 &22 固定
        /// “00” “00” ：正論理設定
        /// “FF” “FF” ：負論理設定
        /// </summary>
        SetExtTrigMode,
        GetExtTrigMode,
        /// <summary>
        /// &20 &21 &22 &23 固定
        ///““00”””00””””00””””00”””00” ：通常
        ///““00”””00””””00””””01”””00” ：IR ON/OFF左
        ///““00”””00””””00””””02”””00” ：ST ON/OFF中
        ///““00”””00””””00””””03”””00” ：EVC ON/OFF右
        /// </summary>
        SetWaveLengthSelect,
        GetWaveLengthSelect,
        /// <summary>
        /// &20 &21 &22 & 23固定
        /// “00” “00” “00” “00”
        /// </summary>
        SetPQContrast,
        GetPQContrast,
        /// <summary>
        /// &20 &21 &22 & 23固定
        /// “00” “00” “00” “00”
        /// </summary>
        SetPQSaturation,
        GetPQSaturation,
        /// <summary>
        /// &20 &21 &22 & 23固定
        /// “00” “00” “00” “LL”
        /// </summary>
        SetPQBrightness,
        GetPQBrightness,
        /// <summary>
        /// &20 &21 &22 & 23固定
        /// “00” “00” “00” “00”～“0F”
        /// </summary>
        SetPQSharpness,
        GetPQSharpness,
        /// <summary>
        /// 色相・色温度切換え(PQSET)
        /// &20の④ビット=0”
        /// &20 &21 &22 &23固定
        /// “00” “00” “00” “00” ：通常色
        /// “00” “00” “00” “01” ：赤フィルタ
        /// “00” “00” “00” “02” ：緑フィルタ
        /// “00” “00” “00” “03” ：低色温度
        /// </summary>
        SetFilterMode,
        GetFilterMode,
        SetWDR,
        GetWDR,
        SetBLC,
        GetBLC,
        /// <summary>
        /// ホワイトバランスコントロールの制御と出力
        /// “00” ：自動路1
        /// “01” ：自動路2
        /// “04” ：太陽
        /// “06” ：室内
        /// “0D” ：マニュアル
        /// “0B” ：カラー温度
        /// </summary>
        SetWBMode,
        GetWBMode,
        /// <summary>
        /// ホワイトバランスの色温度設定
        /// “00” “00”：2000K
        /// “00” “01”：3200K
        /// “00” “02”：4300K
        /// “00” “03”：5200K
        /// “00” “04”：5900K
        /// “00” “05”：6660K
        /// </summary>
        SetWBColorTemp,
        GetWBColorTemp,
        SetWBModeCustomize,
        SetDeHeathaze,
        GetDeHeathaze,
        SetNoiseReduction,
        GetNoiseReduction,
        /// <summary>
        /// デジタルズームの制御
        /// ”00”(固定)：OFF
        /// ”10”(固定)：ON
        /// </summary>
        SetDigitalZoomOnOff,
        GetDigitalZoomOnOff,
        GetFactoryCodeInfo,
        /// <summary>
        /// DEFOGの制御
        /// &17 &18
        /// "10""00"：ON【AUTO】
        /// "10""01"：ON【LOW】
        /// "10""02"：ON【MID】
        /// "10""03"：ON【HIGH】
        /// "20""00"：OFF
        /// </summary>
        SetDefog,
        GetDefog,
        /// <summary>
        /// SD-CRADOLE専用
        /// &10 &11 &12 &13
        /// “02”“01”～
        /// “05”“55”は01～55
        /// “06”“01”～
        /// “06”“19”は01～25
        /// XH-CRADOLE専用
        /// &10 &11 &12 &13
        /// “00”～”FF”
        /// Q-SD-CRADOLE専用
        /// &10 &11 &12 &13 &14 &15
        /// “02”“01”～70
        /// “02”“06”～75
        /// “02”“41”～58
        /// “02”“46”～61
        /// “03”“01”～70
        /// “03”“06”～75
        /// “03”“34”～71
        /// “03”“39”～75
        /// “03”“41”～71
        /// “03”“46”～75
        /// </summary>
        SetRecModePreset,
        GetRecModePreset,
        /// <summary>
        /// 映像方式の制御
        /// "10"(固定)：NTSC
        /// "11"(固定)：PAL
        /// "00"(固定)：SYNC-G
        /// </summary>
        SetVideoSystem,
        GetVideoSystem,
        /// <summary>
        /// バルコム互換プロトコル
        /// ﾊﾟﾝ・ﾁﾙﾄ位置設定(ﾊﾟﾝ・ﾁﾙﾄ停止)
        /// </summary>
        SetPanTiltPosition,
        /// <summary>
        /// ﾊﾟﾝ・ﾁﾙﾄ連続回転制御
        /// </summary>
        SetPanTiltContinuous,
        /// <summary>
        /// ﾊﾟﾝ・ﾁﾙﾄ停止設定
        /// </summary>
        SetPanTiltStop,
        /// <summary>
        /// ﾊﾟﾝ値チルト値を0～255(P値、T値)で入力することにより、
        /// 入力した値でﾊﾟﾝ・ﾁﾙﾄの回転速度を設定します。
        /// パラメータ時の問題によりｺﾏﾝﾄﾞ設定での機能追加
        /// "00"(固定)RS-485
        /// </summary>
        SetPanTiltSpeed,
        GetPanTiltSpeed,
        /// <summary>
        /// プリセット位置の登録
        /// ﾊﾟﾝ・ﾁﾙﾄの登録設定
        /// "00"(固定)
        /// 登録可能なプリセット位置:0～20
        /// </summary>
        SetSetPreset,
        SetClearPreset,
        SetCallPreset,
        SetHomePosition,
        /// <summary>
        /// データのSET
        /// &1C &1D &1E
        /// “00”→2400ビット/秒
        /// “01”→4800ビット/秒
        /// “02”→9600ビット/秒
        /// &1F &20 &21 固定
        /// “00”“00”“00”
        /// </summary>
        SetRS485BaudRate,
        GetRS485BaudRate,
        /// <summary>
        /// ﾊﾟﾙｺｺﾝﾄﾛｰﾗが持つ固有のアドレスのSET
        /// &22 &23 &24
        /// “00”→アドレス“0”（番号）
        /// ～“3F”→アドレス“63”（番号）
        /// &25 &26 固定
        /// “00”“00”
        /// </summary>
        SetRS485ID,
        GetRS485ID,
        /// <summary>
        /// RS-485TERMINATIONのSET
        /// &27 &28 &29
        /// “00”→“入”に設定
        /// “01”→“切”に設定
        /// &2A &2B 固定
        /// “00”“00”
        /// </summary>
        SetRS485Termination,
        GetRS485Termination,
        /// <summary>
        /// ﾊﾟﾙｺｺﾝﾄﾛｰﾗのACKの返信をするかしないかのSET
        /// &2C &2D 固定
        /// &2F &2E
        /// “00”“00”
        /// 応答する“10”“00”
        /// 応答しない
        /// </summary>
        SetPelcoProtocolType,
        GetPelcoProtocolType,
        /// <summary>
        /// ﾊﾟﾙｺｺﾝﾄﾛｰﾗ中継
        /// Pelco-P(米Pelco社製)ｺﾏﾝﾄﾞ中継
        /// ※ｺﾏﾝﾄﾞは通常ｺﾏﾝﾄﾞの先頭に“55AA500050”を付けた
        /// “55AA500050からTCまでのｺﾏﾝﾄﾞを送信して下さい。
        /// 受信ｺﾏﾝﾄﾞは通常ｺﾏﾝﾄﾞの先頭に55AA500050を付けた
        /// ｺﾏﾝﾄﾞになります。
        /// 対応していないPelcoｺﾏﾝﾄﾞはNAKになります。
        /// </summary>
        RelayPelcoDirectGeneral,
        /// <summary>
        /// Pelco-D(米Pelco社製)ｺﾏﾝﾄﾞ中継
        /// ※ｺﾏﾝﾄﾞはPelco社のﾄﾞｷｭﾒﾝﾄを参照して下さい。
        /// 送信ｺﾏﾝﾄﾞはﾊﾟﾙｺ・ｿﾌﾄｳｪｱｺﾏﾝﾄﾞにParameterを付けた
        /// “42534441”+“PCD/P”+“SDA_ST”+Parameter
        /// ~ParameterにはPelcoで使われる通常ｺﾏﾝﾄﾞのみをｾｯﾄ
        /// して下さい。3個までの連続送信出来ます。
        /// 受信ｺﾏﾝﾄﾞは通常ｺﾏﾝﾄﾞの先頭に
        /// 55AA500050を付けたｺﾏﾝﾄﾞになります。
        /// </summary>
        RelayPelcoDirectExtended,
        /// <summary>
        /// Pelco-Pｺﾏﾝﾄﾞ、Pelco-Dｺﾏﾝﾄﾞの中継送信かﾊﾟﾙｺ・
        /// ｿﾌﾄｳｪｱﾌﾟﾛﾄｺﾙｺﾏﾝﾄﾞ送信かの判別用
        /// ※Pelco-Pｺﾏﾝﾄﾞの中継(ｺﾏﾝﾄﾞの先頭に“55AA500050”を付
        /// けたものを送信した場合とPelco-Dｺﾏﾝﾄﾞの中継(ｺﾏﾝﾄﾞを
        /// “42534441”+“PCD/P”+“SDA_ST”+Parameterに記載して送
        /// 信した場合を判別するためのｺﾏﾝﾄﾞです。
        /// </summary>
        RelayPelcoDirectQuery,
        GetModelName,
        /// <summary>
        /// LCDﾒﾆｭｰの切換え
        /// &10 &11 固定
        /// “00”“00” →日本語
        /// “00”“01” →英語
        /// </summary>
        GetLanguage,
        SetLanguage,
        /// <summary>
        /// BoardのSerialNOの送信
        /// </summary>
        GetSerialNo,
        /// <summary>
        /// カメラFW-Version送信
        /// </summary>
        GetCameraFWVersion,
        /// <summary>
        /// レンズFW-Version送信
        /// </summary>
        GetLensFWVersion,
        /// <summary>
        /// 海外互換機能のプロトコルVersion送信
        /// </summary>
        GetEncodeVersion,
        /// <summary>
        /// 現在時刻の設定
        /// </summary>
        SetLocalTimeSetting,
        /// <summary>
        /// 現在時刻の送信
        /// </summary>
        GetLocalTimeSetting,
        /// <summary>
        /// SD-CRADOLE DS-CRADOLEﾘﾌﾞｰﾄ設定筐体内ﾎﾞｰﾄﾞのﾘﾌﾞｰﾄ
        /// XH-CRADOLE専用 筐体内ﾎﾞｰﾄﾞのﾘﾌﾞｰﾄ
        /// need return json {"wait_time":"話し時間 sec"}
        /// </summary>
        SetReboot,
        /// <summary>
        /// ｼｬｯﾄﾀﾞｳﾝの設定
        /// </summary>
        SetShutdown,
        /// <summary>
        /// ｺﾏﾝﾄﾞでの出荷時ﾘｾｯﾄ
        /// </summary>
        SetDefaultSetting,
        /// <summary>
        /// FWのUPﾃﾞｰﾀ書込みの開始
        /// </summary>
        SetWriteFirmStart,
        /// <summary>
        /// FWﾃﾞｰﾀUPDATE開始
        /// </summary>
        SetUpdateFirm,
        /// <summary>
        /// FWｱｯﾌﾟﾃﾞｰﾄﾞｷｬﾝｾﾙ開始
        /// </summary>
        SetCancelFirm,
        /// <summary>
        /// ﾛｸﾞを消去(ﾛｸﾞ情報)
        /// </summary>
        SetLogClear,
        /// <summary>
        /// MACｱﾄﾞﾚｽを設定
        /// need return json {"MAC":"MACｱﾄﾞﾚｽ"}
        /// </summary>
        GetMACAddr,
        /// <summary>
        /// ｶﾒﾗの動作状態を設定
        /// need return json {"state":"0x0000 Parameter mean state"}
        /// </summary>
        GetCameraStatus,
        /// <summary>
        /// SDｶｰﾄﾞの状態の送信
        /// </summary>
        GetSDCardStatus,
        /// <summary>
        /// 現在の設定値の送信
        /// </summary>
        UploadSetting,
        /// <summary>
        /// 現在の設定値の受領
        /// </summary>
        DownloadSetting,
        /// <summary>
        /// 上書き許可状態の送信
        /// </summary>
        GetSDFULLOverwritePermission,
        /// <summary>
        /// 上書き許可設定状態の受領
        /// </summary>
        SetSDFULLOverwritePermission,
        /// <summary>
        /// SDｶｰﾄﾞのﾌｫｰﾏｯﾄ
        /// </summary>
        SetSDFormat,
        /// <summary>
        /// OSDｻｲｽﾞの読込み
        /// </summary>
        GetOSDSize,
        /// <summary>
        /// OSDｻｲｽﾞの設定
        /// </summary>
        SetOSDSize,
        /// <summary>
        /// 装置名表示の有無の送信(機種依存あり)
        /// </summary>
        GetCameraNameDisplayONOFF,
        /// <summary>
        /// 装置名表示の表示有無の設定(機種依存あり)
        /// </summary>
        SetCameraNameDisplayONOFF,
        /// <summary>
        /// 装置名表示ON資声Rの位置の送信(機種依存あり)
        /// </summary>
        GetCameraNameDisplayPosition,
        /// <summary>
        /// 装置名表示ON時の位置の設定(機種依存あり)
        /// </summary>
        SetCameraNameDisplayPosition,
        /// <summary>
        /// ﾀｲﾄﾙと曜日の表示有無の送信(機種依存あり)
        /// </summary>
        GetDayofWeekDisplay,
        /// <summary>
        /// 時間の表示有無の設定(機種依存あり)
        /// </summary>
        SetDayofWeekDisplay,
        /// <summary>
        /// 季節カレンダ表示有無の送信(機種依存あり)
        /// </summary>
        GetDateDisplay,
        /// <summary>
        /// 季節カレンダ表示有無の設定(機種依存あり)
        /// </summary>
        SetDateDisplay,
        /// <summary>
        /// 装置名の選択した状の送信
        /// </summary>
        GetCameraName,
        /// <summary>
        /// 装置名の選択をする設定
        /// </summary>
        SetCameraName,
        /// <summary>
        /// 時刻表示方式の送信
        /// </summary>
        GetTimeFormat,
        /// <summary>
        /// 時刻表示方式の設定
        /// </summary>
        SetTimeFormat,
        /// <summary>
        /// 日付表示形式の送信
        /// </summary>
        GetDateDisplayFormat,
        /// <summary>
        /// 日付表示形式の設定
        /// </summary>
        SetDateDisplayFormat,
        /// <summary>
        /// ﾀｲﾄﾙ表示の有無の送信
        /// </summary>
        GetTitleDisplayONOFF,
        /// <summary>
        /// ﾀｲﾄﾙ表示の有無の設定
        /// </summary>
        SetTitleDisplayONOFF,
        /// <summary>
        /// ﾀｲﾄﾙ編集表示データの送信
        /// </summary>
        GetTitleEdit,
        /// <summary>
        /// ﾀｲﾄﾙ表示データの設定
        /// </summary>
        SetTitleEdit,
        /// <summary>
        /// 日時ON時位置の送信(機種依存あり)
        /// </summary>
        GetDayandTimeDisplayPosition,
        /// <summary>
        /// 日時ON時位置の設定(機種依存あり)
        /// </summary>
        SetDayandTimeDisplayPosition,
        /// <summary>
        /// ﾀｲﾄﾙ表示位置の送信
        /// </summary>
        GetTitleNameDisplayPosition,
        /// <summary>
        /// ﾀｲﾄﾙ表示位置の送信
        /// </summary>
        SetTitleNameDisplayPosition,
        GetVideoAspect,
        SetVideoAspect,
        GetVideoEncordingType,
        SetVideoEncordingType,
        /// <summary>
        /// AF作動枠選択の取得
        /// </summary>
        GetAFAreaSelect,
        /// <summary>
        /// AF作動枠選択の設定
        /// </summary>
        SetAFAreaSelect,
        /// <summary>
        /// AF作動枠設定値の設定
        /// </summary>
        SetAFAreaVal,
        /// <summary>
        /// AF作動枠設定値の送信
        /// </summary>
        GetAFAreaVal,
        /// <summary>
        /// Pantilt位置問い合わせ設定取得
        /// </summary>
        GetPanTiltPosQueryOnOff,
        /// <summary>
        /// Pantilt位置問い合わせ設定
        /// </summary>
        SetPanTiltPosQueryOnOff,
        /// <summary>
        /// PantiltCmd間隔時間取得
        /// </summary>
        GetPanTiltCmdIntervalTime,
        /// <summary>
        /// PantiltCmd間隔時間設定
        /// </summary>
        SetPanTiltCmdIntervalTime,
        /// <summary>
        /// Camera証明設定取得
        /// </summary>
        SetRTPSCertificationEnable,
        /// <summary>
        /// Camera証明設定
        /// </summary>
        GetRTPSCertificationEnable,
        // The commands MelsaVia sends (HW_NET_KX_Command, KX settings), in the order the program first
        // names them. Appended so that every member above keeps its value.
        KXID_GET_DEVICE_VERSION,
        KXID_GET_LAN_SWITCH,
        CAMERASETTINGBASIS_LDCMODE,
        CAMERASETTINGENHANCEMENT_OSDWDR,
        CAMERASETTINGBASIS_APERTURE,
        CAMERASETTINGBASIS_DAYNIGHTSWITCH,
        CAMERASETTINGENHANCEMENT_WDRLEVELMODE,
        CAMERASETTINGBASIS_DAYICRMODE,
        CAMERASETTINGBASIS_NIGHTICRMODE,
        SET_CAMERASETTING_FOCUSMODE,
        SET_FOCUSAREA,
        SET_CAMERASETTINGBASIS_FOCUSAREASELECT,
        SET_CAMERASETTINGBASIS_SENSITIVITY,
        SET_CAMERASETTINGBASIS_SHUTTERSPEEDRANGE,
        SET_CAMERASETTINGBASIS_SHUTTERSPEEDCUSTOMVALUE,
        SET_CAMERASETTINGBASIS_GAINCONTROLMODE,
        SET_CAMERASETTINGBASIS_GAINCUSTOMVALUE,
        SET_CAMERASETTINGBASIS_DAYNIGHTSWITCH,
        SET_CAMERASETTINGBASIS_EXTERNALTRIGGER,
        SET_CAMERASETTINGBASIS_IRMATCHMODE,
        SET_CAMERASETTINGBASIS_LDCMODE,
        SET_CAMERASETTINGENHANCEMENT_WDRLEVELMODE,
        SET_CAMERASETTINGENHANCEMENT_AFAWDRMODE,
        SET_CAMERASETTINGENHANCEMENT_BACKLIGHT,
        SET_CAMERASETTINGENHANCEMENT_DEFOG,
        SET_CAMERASETTINGENHANCEMENT_OSDWDR,
        SET_CAMERASETTINGENHANCEMENT_DAYNORISEMODE,
        SET_CAMERASETTINGENHANCEMENT_DIGITALZOOMMODE,
        SET_CAMERASETTINGREGULAR_LEVELSETACT,
        SET_CAMERASETTINGREGULAR_LEVELSETCONT,
        SET_CAMERASETTINGREGULAR_LEVELSETCOLOR,
        SET_CAMERASETTINGREGULAR_LEVELSETBW,
        SET_CAMERASETTINGREGULAR_WBMODE22,
        SET_CAMERASETTINGREGULAR_WBMODE2,
        SET_CONTROLSETTING_SERIALBAUD,
        SET_CONTROLSETTING_SERIALPASSAGEWAY,
        SET_CONTROLSETTING_SERIALMODE,
        SET_CONTROLSETTING_DEFAULTOPERATION,
        SET_CONTROLSETTING_SDDATA,
        SET_OSDSETTING_DIPLAYNAMESTATUS,
        SET_OSDSETTING_DIPLAYPALSTATUS,
        SET_OSDSETTING_DIPLAYDATESTATUS,
        SET_OSDSETTING_DIPLAYWEEKSTATUS,
        SET_OSDSETTING_DIPLAYTIMEFORMAT,
        SET_OSDSETTING_DIPLAYDATEFORMAT,
        SET_CAMERASETTINGBASIS_DAYICRMODE,
        SET_CAMERASETTINGBASIS_NIGHTICRMODE,
        SET_CAMERASETTINGBASIS_APERTURE,
        SET_VIDEOCONFIGPAL,
        SET_VIDEOCONFIGMIRRORFLIP,
        SET_VIDEOCONFIGPANANDTILT,
        SET_CAMERASETTINGREGULAR_WBSHIFTB,
        SET_CAMERASETTINGREGULAR_WBSHIFTR,
        SET_CAMERASETTINGENHANCEMENT_DIGITALELECTRONENLAGEMENT,
        CAMERASETTING_FOCUSMODE,
        FOCUSAREA,
        CAMERASETTINGBASIS_FOCUSAREASELECT,
        CAMERASETTINGBASIS_SENSITIVITY,
        CAMERASETTINGBASIS_SHUTTERSPEED,
        CAMERASETTINGBASIS_SHUTTERSPEEDRANGE,
        CAMERASETTINGBASIS_SHUTTERSPEEDCUSTOMVALUE,
        CAMERASETTINGBASIS_DAYNIGHTMODE,
        CAMERASETTINGBASIS_DAYNIGHTTHRESHOLD,
        CAMERASETTINGBASIS_EXTERNALTRIGGER,
        CAMERASETTINGBASIS_IRMATCHMODE,
        CAMERASETTINGENHANCEMENT_AFAWDRMODE,
        CAMERASETTINGENHANCEMENT_BACKLIGHT,
        CAMERASETTINGENHANCEMENT_DEFOG,
        CAMERASETTINGENHANCEMENT_DAYNORISEMODE,
        CAMERASETTINGENHANCEMENT_DIGITALZOOMMODE,
        CAMERASETTINGENHANCEMENT_DIGITALELECTRONENLAGEMENT,
        CONTROLSETTING_DEFAULTOPERATION,
        OSDSETTING_OSDFONTSIZE,
        CAMERASETTINGBASIS_DAYTONIGHTTHRESHOLD,
        CAMERASETTINGBASIS_NIGHTTODAYTHRESHOLD,
        CAMERASETTINGBASIS_AUTODELAY,
        CAMERASETTINGBASIS_DAYMODESTARTTIME,
        CAMERASETTINGBASIS_NIGHTMODESTARTTIME,
        CAMERASETTINGREGULAR_LEVELSETACT,
        CAMERASETTINGREGULAR_LEVELSETCONT,
        CAMERASETTINGREGULAR_LEVELSETCOLOR,
        CAMERASETTINGREGULAR_LEVELSETBW,
        CAMERASETTINGREGULAR_WBMODE22,
        DEVICEINFORMATION_PRODUCTMODEL,
        DEVICEINFORMATION_PRODUCTSN,
        DEVICEINFORMATION_SOFTVERSION,
        CONTROLSETTING_SERIALBAUD,
        CONTROLSETTING_SERIALPASSAGEWAY,
        CONTROLSETTING_SERIALMODE,
        CONTROLSETTING_PELCOADDRESS,
        CONTROLSETTING_SDDATA,
        OSDSETTING_DIPLAYNAMESTATUS,
        OSDSETTING_DIPLAYPALSTATUS,
        OSDSETTING_DIPLAYDATESTATUS,
        OSDSETTING_DIPLAYWEEKSTATUS,
        OSDSETTING_DIPLAYTIMEFORMAT,
        OSDSETTING_DIPLAYDATEFORMAT,
        VIDEOCONFIGPANANDTILT,
        CAMERASETTINGREGULAR_WBSHIFTB,
        CAMERASETTINGREGULAR_WBSHIFTR,
        CONTROLSETTING_PELCOGINEDTITLECMD,
        VIDEOCONFIGPAL,
        VIDEOCONFIGMIRRORFLIP,
        CAMERASETTINGENHANCEMENT_DIGITALZOOMTYPE,
        DEVICEINFORMATION_RTSPAUTHMODE,
        SET_DEVICEINFORMATION_RTSPAUTHMODE,
        OSDSETTING_DIPLAYNAMESTRING,
        OSDSETTING_DISPLAYNAMESTRING,
        kx_id_rs485_address,
        kx_id_camera_channel_name_setting,
        kx_id_camera_disp_name_setting,
        kx_id_save_param,
        kx_id_product_name,
        kx_id_del_all_pre_alarm,
        kx_id_set_del_all_pre_alarm,
        kx_id_set_auto_focus_flag,
        kx_id_auto_focus_flag,
        kx_id_set_ir,
        kx_id_get_ir,
        kx_id_set_auto_ir_flag,
        kx_id_get_auto_ir_flag,
        kx_id_file_max_packet_size,
        kx_id_set_file_max_packet_size,
        kx_id_file_max_packet_time,
        kx_id_file_max_packet_frames,
        kx_id_set_file_max_packet_frames,
        kx_id_camera_exposure_time,
        kx_id_camera_set_exposure_time,
        kx_id_camera_gain,
        kx_id_camera_set_gain,
        kx_id_camera_high_light_suppress,
        kx_id_camera_wide_dynamic,
        kx_id_camera_set_wide_dynamic,
        kx_id_enable_camera_color_mode,
        kx_id_set_camera_color_mode,
        kx_id_set_camera_sharpness,
        kx_id_camera_sharpness,
        kx_id_set_camera_aperture_mode,
        kx_id_camera_set_aperture_mode,
        kx_id_enable_camera_denoiser,
        kx_id_set_camera_denoiser,
        kx_id_set_dis,
        kx_id_get_dis,
        kx_id_sdheader,
        kx_id_set_sdheader,
        kx_id_dis,
        kx_id_setdis,
        kx_id_set_flip,
        kx_id_flip,
        kx_id_set_mirror,
        kx_id_mirror,
        kx_id_camera_vieo_timestamp_enable,
        kx_id_camera_vieo_timestamp_enable1,
        kx_id_camera_vieo_timestamp_mode,
        kx_id_camera_vieo_timestamp_bexpand,
        kx_id_camera_vieo_timestamp_fontsize,
        kx_id_camera_vieo_timestamp_align,
        kx_id_camera_vieo_timestamp_position,
        kx_id_camera_vieo_timestamp_alpha,
        kx_id_get_rs485_address,
        kx_id_camera_vieo_timestamp_combine,
        kx_id_camera_vieo_timestamp_combine2,
        kx_id_camera_vieo_timestamp_contrascolorMode,
        kx_id_camera_vieo_timestamp_contrascolorMode2,
        kx_id_camera_vieo_timestamp_bApplyAll,
        kx_id_camera_vieo_timestamp_bApplyAll2,
        kx_id_camera_vieo_timestamp_dositiondis,
        kx_id_camera_vieo_timestamp_dosition_dis2,
        kx_id_camera_disp_name_position,
        kx_id_camera_set_disp_name_position,
        kx_id_camera_channel_name_enable,
        kx_id_camera_set_channel_name_enable,
        kx_id_camera_channel_name_position,
        kx_id_camera_set_channel_name_position,
        kx_id_camera_disp_name_enable,
        kx_id_camera_set_disp_name_enable,
        kx_id_camera_disp_name_fontsize,
        kx_id_camera_set_disp_name_fontsize,
        kx_id_camera_disp_name_alpha,
        kx_id_camera_set_disp_name_alpha,
        kx_id_file_max_packet_count,
        kx_id_set_file_max_packet_count,
        kx_id_recording_mode,
        kx_id_set_recording_mode,
        kx_id_camera_channel_name_fontsize,
        kx_id_camera_set_channel_name_fontsize,
        kx_id_camera_channel_name,
        kx_id_camera_disp_name,
        kx_id_get_value,
        kx_id_set_value,
        kx_id_get_value_READ,
        kx_id_set_value_Epaper,
        kx_id_get_device_enable,
        kx_id_set_device_enable,
        kx_id_get_device_volume,
        kx_id_set_device_volume,
        kx_id_get_device_vbat_volume,
        kx_id_set_device_vbat_volume,
        kx_id_get_WvID_time,
        kx_id_set_WvID_time,
        kx_id_get_CountDown_Time,
        kx_id_set_CountDown_Time,
        kx_id_set_pre_alarm_switch,
        kx_id_get_pre_alarm_switch,
        kx_id_set_pre_alarm_time,
        kx_id_get_pre_alarm_time,
        kx_id_get_post_alarm_time,
        kx_id_set_post_alarm_time,
        kx_id_get_post_alarm_switch,
        kx_id_set_post_alarm_switch,
        kx_id_query_recording_config,
        kx_id_set_recording_config,
        kx_id_camera_bet,
        kx_id_camera_rgain,
        kx_id_camera_rgain2,
        kx_id_camera_ggain,
        kx_id_camera_ggain2,
        kx_id_camera_bgain,
        kx_id_camera_bgain2,
        kx_id_camera_hal_comp_gain,
        kx_id_camera_hal_comp_gain2,
        kx_id_camera_set_bet,
        kx_id_camera_custom_rgain,
        kx_id_camera_custom_hal_comp_rgain,
        kx_id_camera_custom_bgain,
        kx_id_camera_custom_hal_comp_bgain,
        IDD_Dorlero_3A_WBColorTemp,
        IDD_Dorlero_ColorAdj_RGain,
        IDD_Dorlero_ColorAdj_Set,
        IDD_Dorlero_ColorAdj_BGain,
        IDD_Dorlero_ColorAdj_GGain,
        IDD_OSD_Show_Title,
        IDD_OSD_Title_Text,
        IDD_OSD_Title_Show_Time,
        IDD_OSD_Title_Time_On,
        IDD_OSD_Title_Show_Week,
        IDD_OSD_Title_Week_On,
        IDD_OSD_Show_Battery,
        IDD_OSD_Battery_On,
        IDD_OSD_Show_Motion,
        IDD_OSD_Motion_On,
        IDD_OSD_Show_Timetag,
        IDD_OSD_Timetag_On,
        IDD_OSD_Show_SpeedGS,
        IDD_OSD_Speed_GPS_On,
        IDD_OSD_Show_SpeedIMU,
        IDD_OSD_Speed_IMU_On,
        IDD_Version,
        IDD_SD_Format,
        kxIDD_CHANNELNAMEPPT,
        kxIDD_CAMERANAMEPPT,
        kxIDD_SETLANGUAGE,
        kxIDD_AFOPERATIONS,
        kxIDD_IRIS,
        kxIDD_EXPOSUREPRIORITY,
        kxIDD_VIDEO_DEFSETTING,
        kxIDD_DATEFORMAT,
        kxIDD_DATEDISPLAY,
        kxIDD_POWERFREQ_THRROW,
        kxIDD_POWERFREQ_THRROW_DAY,
        kxIDD_POWERFREQ_THRROW_TIMER,
        kxIDD_POWERFREQ_THRROW_TIMER_START,
        kxIDD_POWERFREQ_THRROW_TIMER_END,
        kxIDD_IRCONTROL,
        kxIDD_IRRECMODE,
        kxIDD_IRRECPERIOD,
        kxIDD_VIDEO_DATETIME_UP_DOWN,
        kxIDD_VIDEO_TIMEDISPLAY_TAG,
        kxIDD_AUTOWBMODE,
        kxIDD_COLORTEMP,
        kxIDD_WBSHIFTR,
        kxIDD_WBSHIFTB,
        kxIDD_DYNVIDEOMODE,
        kxIDD_VIDEOMODE,
        kxIDD_BRIGHTNESS,
        kxIDD_CONTRAST,
        kxIDD_SATURATION,
        kxIDD_SHARPNESS,
        kxIDD_DYNVIDEOMODE2,
        kxIDD_ELECSHUTTERSPEED_ATUO_HIGH,
        kxIDD_SHUTTERSPEED_MANUAL,
        kxIDD_BRIGHTNESS1,
        kxIDD_CONTRAST1,
        kxIDD_SATURATION1,
        kxIDD_SHARPNESS1,
        kxIDD_COLORTEMP1,
        kxIDD_WBSHIFTB1,
        kxIDD_WBSHIFTR1,
        kxIDD_REBOOT,
        MVIDD_CAMERA_BACKLIGHTCOMPENSATION_STATE,
        MVIDD_CAMERA_VIDEO_FOGREDUCTION_STATE,
        MVIDD_CAMERA_VIDEO_NOISEREDUCTION_STATE,
        MVIDD_CTRL_PTZ_CMD_INTERVAL_READONLY,
        MVIDD_CTRL_PTZ_CMD_INTERVAL,
        MVIDD_CAMERA_CTRL_THRESHOLD_READONLY,
        MVIDD_CAMERA_CTRL_THRESHOLD,
        MVIDD_CAMERA_CTRL_NIGHT_THRESHOLD_READONLY,
        MVIDD_CAMERA_CTRL_NIGHT_THRESHOLD,
        MVIDD_CAMERA_CTRL_HYSTERESIS_READONLY,
        MVIDD_CAMERA_CTRL_HYSTERESIS,
        MVIDD_CAMERA_CTRL_DAY_STARTTIME,
        MVIDD_CAMERA_CTRL_DAY_STARTTIME_READONLY,
        MVIDD_CAMERA_CTRL_NIGHT_STARTTIME,
        MVIDD_CAMERA_CTRL_NIGHT_STARTTIME_READONLY,
        kxIDD_CAMERA_ID_SET_AREAMODE,
        kxIDD_CAMERA_ID_GET_AISHUTTERSPEED,
        kxIDD_CAMERA_ID_GET_SHUTTERSPEED,
        kxIDD_CAMERA_ID_GET_SHUTTEMODE,
        kxIDD_CAMERA_ID_GET_ISWABALANCE,
        kxIDD_CAMERA_ID_GET_GAIN,
        kxIDD_CAMERA_ID_GET_GAINMODE,
        kxIDD_CAMERA_ID_SET_INFOEDBACK_MANUAL,
        kxIDD_CAMERA_ID_SET_WA
    }

    /// <summary>
    /// msg is marshalled as an ANSI char pointer, so text outside the system code page is lost.
    /// </summary>
    public struct kxMSG
    {
        public kxIDD id;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
        public string msg;
    }

    /// <summary>
    /// fileinfo and cmd are inline buffers of 256 and 32 chars; longer strings are cut off when
    /// marshalled.
    /// </summary>
    public struct threadInfo
    {
        public int ncmdtype;
        public int offset;
        public int memmaxlen;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
        public string fileinfo;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string cmd;
    }
}
