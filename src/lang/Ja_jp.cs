/*
 * Holds Japanese display text as one dictionary that maps string keys to strings, built once when
 * the class is first used. Feature toggles come as a pair of entries: a "lang.<name>" label and a
 * "lang.<name>.desc" description. Runtime messages use key prefixes such as "restapi.",
 * "autoBackupTv." or "cc.". Callers read strings by key from the shared Default field. Nothing
 * here picks a language or falls back when a key is missing.
 */
using System.Collections.Generic;

namespace Common.lang;

/// <summary>
/// Static, so it has no instances; its only state is the Default table, and the class serves purely
/// as a container for it.
/// </summary>
public static class Ja_jp
{
    /// <summary>
    /// Shared by every reader and set once by the static constructor. It is a plain public field,
    /// not readonly, so any code may replace or edit the table after startup. Keys use the default
    /// case-sensitive ordinal comparer, so "restapi.handle" and "restApi.handle" would be different
    /// entries. Reading an absent key through the indexer throws KeyNotFoundException, while
    /// TryGetValue returns false instead.
    /// </summary>
    public static Dictionary<string, string> Default;

    /// <summary>
    /// Runs once, before the first access to Default, so callers never see the field null. If it
    /// threw, the type would fail to initialize and every later use of Ja_jp would raise
    /// TypeInitializationException.
    /// </summary>
    static Ja_jp()
    {
        // The collection initializer calls Add for each pair, so a repeated key throws
        // ArgumentException during type setup instead of overwriting the earlier value; keep keys
        // unique when adding lines. Values are stored verbatim: "\n" becomes a real line break and
        // trailing spaces are kept. The keys cc.tv1 to cc.tv16 form a numbered run of sixteen
        // entries. Each "lang.<name>" label sits next to its "lang.<name>.desc" partner, and
        // message keys are grouped after the toggle they relate to.
        Default = new Dictionary<string, string>
        {
            { "lang.fixChroma", "アドオンコストを再調整" },
            { "lang.fixChroma.desc", "勝利ポイント・シャード加算・アクセサリーのコスト調整対策" },
            { "fixChroma.beenApplied", "適応させました" },

            { "lang.ccolo", "カート塗装の有効化" },
            { "lang.ccolo.desc", "限定カートなどがゴーストの場合に他のパーツのカスタマイズメニューを有効にする機能" },

            { "lang.fixGreenStuck", "緑ブロックの速度大幅低下を修正" },
            { "lang.fixGreenStuck.desc", "緑ブロックに接触しても速度が0になる現象を修正(ブロック自体は使用不可のまま)" },
            { "fixGreenStuck.fixed", "修正しました" },

            { "lang.sshs", "スクリーンショットの保存先を変更" },
            { "lang.sshs.desc", "デスクトップのスクリーンショットを指定したパスへ転送(ランキング画面でのみ有効)" },

            { "lang.lddy", "ダッシュボード延滞時間を確認" },
            { "lang.lddy.desc", "修復画面でバージョン確認ボタン表示した時、最終ダッシュボードのログイン日を表示する機能、古いほどホストから設置が返却されやすくなる" },

            { "lang.dnetidLogin", "dnetidでログインできるように修正する" },
            { "lang.dnetidLogin.desc", "dnetidでログイン・修復できるようになる・MOTラインのバージョン上げが軽減できる" },

            { "lang.autoclasseffect", "入賞・連勝エフェクトを消さない" },
            { "lang.autoclasseffect.desc", "入賞・連勝エフェクトを消さない" },

            { "lang.restApi", "Rest API" },
            { "lang.restApi.desc", "POSTの受信アドレスを未設定から変えたらAPI開始、確認用のアクセストークンを取得" },

            { "sshs.error.setting", "設定ファイルの日本語を確認してください" },
            { "restapi.handle", "受信者: " },
            { "restapi.received", "受信開始" },
            { "restapi.accessToken", "アクセストークン" },
            { "restapi.generated", "生成しました！" },
            { "restapi.copied", "コピーしました！" },
            { "photos.log.restart", "保存し終えたらMOTリソースエディターを再起動してね" },
            { "restapi.ready", "受信はまだ受け付けていません" },
            { "restapi.start", "受信を始めていきます" },
            { "lang.disableLicenseCheck", "ライセンス確認を無効化する(非推奨)" },
            { "lang.disableLicenseCheck.desc", "起動時2秒待たされるwebリクエストのことです、無効化設定するのは非推奨・リクエストが失敗したり拡張処理の妨げになります" },
            { "sshs.sendSuccess", "期待通りに送信しました" },
            { "restapi.sortEnable", "少し待ち、送信前には厳しくソートされます（複数枚）" },

            { "cc.msg1", "現在のテレビカラー" },
            { "cc.msg2", "でちゃんと表示されますか" },
            { "cc.txt1", "・op13ノアの画面" },
            { "cc.txt2", "・op13ヴィクトリアの画面" },
            { "cc.txt3", "・xb2ウェアルルルルの画面" },
            { "cc.tv1", "温白を反射" },
            { "cc.tv2", "クールアオ" },
            { "cc.tv3", "きゅいー" },
            { "cc.tv4", "黄金皇帝" },
            { "cc.tv5", "桜花染" },
            { "cc.tv6", "尾花色" },
            { "cc.tv7", "胡桃染" },
            { "cc.tv8", "錆膚KYR" },
            { "cc.tv9", "深遠蒼" },
            { "cc.tv10", "ダブIU" },
            { "cc.tv11", "檜皮色KYR" },
            { "cc.tv12", "桐" },
            { "cc.tv13", "紅葉狩り" },
            { "cc.tv14", "白磁" },
            { "cc.tv15", "飴色" },
            { "cc.tv16", "翡翠" },

            { "lang.screenMonitorSize", "画面サイズ" },
            { "lang.screenMonitorSize.desc", "画面拡大" },
            { "lang.smallSizeText", "小" },
            { "lang.middleSizeText", "中" },
            { "lang.largeSizeText", "大(推奨)" },

            { "tvSettings.dialog.message", "アドオンカスタムの対象を指定してください" },
            { "tvSettings.dialog.title", "テレビ設定" },

            { "lang.reloadFromClipboard", "コピーした対象を読み込む" },
            { "lang.reloadFromClipboard.desc", "有効の場合コピーしたID・URL・URLを含む文章等自動的に読み取り\ntv id 96ds ex|li|ult always " },
            { "dragToReload.noClipboard", "認識できませんでした" },
            { "dragToReload.noMot", "データが壊れているので生成できません" },

            { "lang.autoProtectMaxLevelMachines", "最高レベルの設置の報告を超えたらblankフォルダへ移動" },
            { "lang.autoProtectMaxLevelMachines.desc", "設置データを100回開くと報告機能が閉じられます、特別な理由がない限り建築素材の可能性が高いです" },
            { "apm.success1", "フォルダ名の最後にsを加えました" },
            { "apm.success2", "OKを押すとblankフォルダを開きます" },
            { "autoProtectMaxLevelMachines.beenApplied", "blankフォルダたっくさん入ってる仲間だねぇ" },

            { "lang.autoBackupTv", "TVを編集後、保存する前にバックアップを行い、その後読み込む" },
            { "lang.autoBackupTv.desc", "日付付きテレビとして保存するのでスロットが埋まります(ランキング画面コスメの写真を入れていても動作)" },
            { "autoBackupTv.remaning", "残りの写真のバックアップ: " },
            { "autoBackupTv.next", "から自動的にバックアップします" },
            { "autoBackupTv.over", "自動的なバックアップ対象の残りが19に達しました、それ以上のバックアップができません" },
            { "autoBackupTv.overscreenshot", "スクリーンショットフォルダの容量が1GBを超えています 1.31.0.2以上では初ロード・バックアップ・インポートが引き起こされる可能性があります" },
            { "autoBackupTv.info", "残り19以下で動きます 自動バックアップのため1時間に最大15回しかバックアップできません" },

            { "lang.mirrorWheel", "ミラーホイール" },
            { "lang.mirrorWheel.desc", "ホイールアドオンを左右反転しますちなみにアクセサリー反転は従来機能" },

            { "lang.copyPhotoImport", "テレビをインポートする時に画像もコピーする" },
            { "lang.copyPhotoImport.desc", "テレビを導出する時とテレビを導入時に画像もコピー" },

            { "lang.importMachineNoPopUp", "更新時ポップアップを非表示にする" },
            { "lang.importMachineNoPopUp.desc", "更新ポップアップ非表示にして参加してる時にする設置はデータロード直後に自動的にインポートする" },

            { "lang.aiLiftStartPos", "缶用予備走行開始位置設定" },
            { "lang.aiLiftStartPos.desc", "pos.x : 左右 覚え方:日の位置 pos.y : 上下 pos.z : 前後 覚え方:ワユリルの値 +だと前 -だと後ろ" },

            { "lang.autoConvertExport", "缶ジュース出力時に近い値へ変換" },
            { "lang.autoConvertExport.desc", "不可能な比率で出力しようとするとOKで近い値に変換 キャンセルで変換なし" },
            { "lang.noImport2x2Image", "写真をインポートしない" },
            { "lang.noImport2x2Image.desc", "写真をインポートしない" },
            { "lang.autoConvertExport.message", "画像の縦数でもない横数でもない比率を出力しようしています\n近い値に合わせて出力することができます変更しますか" },

            { "lang.autoConvert2x2Image", "写真を画像小町エディターで開く" },
            { "lang.autoConvert2x2Image.desc", "写真を画像小町エディターで開く設定\n" }
        };
    }
}
