/*
 * Moves object data between tag files handled by the TagParserCli library and ObjectDetail, in
 * both directions. On the read side, GetTagFile2ObjectSection and GetTagFile2ManagementInfoPart
 * walk down from file to section, then to part, element and numbered item. GetFeatureInfo turns
 * the records of one part into Feature objects, and later records that name an earlier record's
 * label fill in that feature's FeatureDetailList. Item values are flattened to one string by
 * GetItemDataStr, which escapes each ";" with a backslash and joins multiple values with ";". On
 * the write side, WriteTagFileInfo and UpdateTagFileInfo build a list of STTagParserPartInfo
 * through CreateTagParserPartInfo, which picks the parts by write type; they hand the list to
 * CTagParserCli_Write and release it with DisposeTagParserPartInfo once the writer has been
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiroMex.DataModel;
using TagParserCliDll;
using IQAPDBService;
using IQAPSVNServerService;

namespace FENREVIAServerLogic
{
    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>
        /// Tagから オブジェクトの管理情報を取得する関数
        /// </summary>
        /// <param name="clsSectionInfo">読み込んだTagの情報</param>
        /// <param name="clsObjDetail">オブジェクトの詳細情報</param>
        /// <param name="retInfo"></param>
        /// <returns>True:取得成功</returns>
        protected bool GetTagFile2ManagementInfoPart(CTagParserCli_SectionInfo clsSectionInfo, ref ObjectDetail clsObjDetail,
                                                     ref ReturnInfo retInfo)
        {
            // The result is true on every path below. A missing section, part or item shows only
            // as Tag2TagFileModifiedDateTime staying unchanged, and retInfo is not touched.
            bool bRet = false;
            string strManModDate = "";
            string strManModTime = "";
            List<string> strLabelList = new List<string>(); //全てのラベル
            CTagParserCli_PartInfo clsPartInfo = null;
            // Item type 5 is the item the date and time strings are read from; the feature readers
            // below store the same item number as Data.
            uint ITEM_TYPE_DATA = 0x00000005; //ITEM_TYPE_CDATA

            if (null == clsSectionInfo)
            {
                return true;
            }

            //PartNameが指定していないなら、そのまま終了
            clsPartInfo = clsSectionInfo.Get("ManagementInformation");
            if (null == clsPartInfo)
            {
                return true;
            }

            //データー取得
            bRet = GetTagFileItem(clsPartInfo, "TagFileModifiedDate", ITEM_TYPE_DATA, out strManModDate); //修正日付取得
            // With &=, bRet stays true only if both the date and the time items were found; the
            // time lookup runs even when the date lookup already failed.
            bRet &= GetTagFileItem(clsPartInfo, "TagFileModifiedTime", ITEM_TYPE_DATA, out strManModTime); //修正時間取得
            if (bRet == true)
            {
                clsObjDetail.Tag2TagFileModifiedDateTime = new DateTime?(new DateTime());
                // The two strings are joined with a space and parsed under the current culture's
                // rules. Text that cannot be parsed makes DateTime.Parse throw FormatException,
                // which is not caught here.
                clsObjDetail.Tag2TagFileModifiedDateTime = DateTime.Parse(strManModDate + " " + strManModTime);////修正日時を保存
            }
            return true;
        }

        /// <summary>
        /// Tagからオブジェクト部の情報を取得する関数
        /// </summary>
        /// <param name="clsTagFileInfo">読み込んだTagの情報</param>
        /// <param name="clsObjDetail">オブジェクトの詳細情報</param>
        /// <param name="retInfo"></param>
        /// <returns>True:取得成功</returns>
        protected bool GetTagFile2ObjectSection(CTagParserCli_TagFileInfo clsTagFileInfo, ref ObjectDetail clsObjDetail,
                                                ref ReturnInfo retInfo)
        {
            CTagParserCli_SectionInfo clsSectionInfo = null;

            if (null == clsTagFileInfo)
            {
                return true;
            }

            // A missing file info or a missing ObjectSection counts as nothing to read and is
            // reported as success. Otherwise the result is whatever GetTagFile2ObjectInfoPart
            // returns, and that method also returns true on every path.
            clsSectionInfo = clsTagFileInfo.Get("ObjectSection"); //ObjctSection取得
            if (null == clsSectionInfo)
            {
                return true;
            }

            return GetTagFile2ObjectInfoPart(clsSectionInfo, ref clsObjDetail, retInfo);
        }

        /// <summary>
        /// Tagから オブジェクトの情報を取得する関数
        /// </summary>
        /// <param name="clsSectionInfo">読み込んだTagの情報</param>
        /// <param name="clsObjDetail">オブジェクトの詳細情報</param>
        /// <returns>True:取得成功</returns>
        protected bool GetTagFile2ObjectInfoPart(CTagParserCli_SectionInfo clsSectionInfo, ref ObjectDetail clsObjDetail,
                                                 ReturnInfo retInfo)
        {
            List<Feature> clsFeatureList = new List<Feature>();
            CTagParserCli_PartInfo clsPartInfo = null;
            if (null == clsSectionInfo)
            {
                return true;
            }

            //PartNameが指定していないなら、そのまま終了
            clsPartInfo = clsSectionInfo.Get("ElviviaObjectInformation");
            if (null == clsPartInfo)
            {
                return true;
            }

            //フィチャー情報を取得
            GetFeatureInfo(clsPartInfo, out clsFeatureList);
            // The Feature list is replaced only when at least one feature was read, so an empty
            // result leaves clsObjDetail.Feature as the caller supplied it. The features are
            // copied into a fresh list instead of assigning clsFeatureList itself.
            if (0 < clsFeatureList.Count)
            {
                clsObjDetail.Feature = new List<Feature>();
                clsObjDetail.Feature.AddRange(clsFeatureList);
            }

            return true;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// 簡易機能用 TagFileから読み込む関数
        /// </summary>
        /// <param name="clsPartInfo">パートデータ</param>
        /// <param name="strElemName">エレメント名</param>
        /// <param name="uiItemType">アイテムタイプ</param>
        /// <param name="strData">取得したアイテムの値</param>
        /// <returns>True:正常取得</returns>
        protected bool GetTagFileItem(CTagParserCli_PartInfo clsPartInfo, string strElemName,
                                      uint uiItemType, out string strData)
        {
            // strData is set to empty first, so every false return still hands back a defined
            // value. The lookup goes part, then element by label, then item by type, and it fails
            // at the first missing layer.
            strData = String.Empty;

            CTagParserCli_ElemInfo elemInfo = null;
            CTagParserCli_ItemInfo itemInfo = null;

            if (null == clsPartInfo)
            {
                return false;
            }

            elemInfo = clsPartInfo.Get(strElemName);
            if (null == elemInfo)
            {
                return false;
            }
            itemInfo = elemInfo.Get(uiItemType);
            if (null == itemInfo)
            {
                return false;
            }
            // This uses the ref-string overload of GetStringData directly, so it skips the
            // semicolon escaping and joining done in GetItemDataStr.
            itemInfo.GetStringData(ref strData);

            return true;
        }

        /// <summary>
        /// 簡易機能用　TagFileから連番付きのラベル名のアイテムを読み込む関数
        /// </summary>
        /// <param name="clsPartInfo">パートデータ</param>
        /// <param name="strSeqLabel">ラベル名（前半）</param>
        /// <param name="strList">読み込んだデータ</param>
        protected void GetSeqElemDataInfo(CTagParserCli_PartInfo clsPartInfo, string strSeqLabel, out List<string> strList)
        {
            strList = new List<string>();
            bool blRet = true; //TagFileから読み込んだ結果
            long lSeqNo = 1; //連番

            if (null == clsPartInfo)
            {
                return;
            }

            // blRet is never changed, so the loop ends only through the return when a numbered
            // label is missing. Labels are the prefix plus a 1-based number: with prefix Outline_
            // and elements Outline_1, Outline_2 and Outline_4, the list gets two entries and
            // Outline_4 is never reached.
            while (blRet)
            {
                string strLabelNo = strSeqLabel + lSeqNo;

                CTagParserCli_ElemInfo elemInfo = clsPartInfo.Get(strLabelNo);
                if (null == elemInfo)
                {
                    return;
                }

                // Item 5 is read as the value. If an element lacks that item, GetItemDataStr
                // yields an empty string, so an entry is still added and list positions stay
                // aligned with the numbering.
                CTagParserCli_ItemInfo itemInfo = elemInfo.Get(5u);
                string str = string.Empty;
                GetItemDataStr(itemInfo, out str);
                strList.Add(str);

                lSeqNo++;
            }

            return;
        }

        /// <summary>
        /// 簡易機能用　TagFileから連番付きのラベル名を読み込む関数
        /// </summary>
        /// <param name="clsPartInfo">パートデータ</param>
        /// <param name="strSeqLabel">ラベル名（前半）</param>
        /// <param name="strList">読み込んだデータ</param>
        protected void GetSeqElemNameInfo(CTagParserCli_PartInfo clsPartInfo, string strSeqLabel, out List<string> strList)
        {
            strList = new List<string>();
            bool blRet = true; //TagFileから読み込んだ結果
            long lSeqNo = 1; //連番

            if (null == clsPartInfo)
            {
                return;
            }

            // This is the same walk as GetSeqElemDataInfo and stops at the first gap in the
            // 1-based numbering. It collects item 2, which GetSummaryFeature stores as
            // FeatureName, instead of the value item.
            while (blRet)
            {
                string strLabelNo = strSeqLabel + lSeqNo;

                CTagParserCli_ElemInfo elemInfo = clsPartInfo.Get(strLabelNo);
                if (null == elemInfo)
                {
                    return;
                }

                CTagParserCli_ItemInfo itemInfo = elemInfo.Get(2u);
                string str = string.Empty;
                GetItemDataStr(itemInfo, out str);
                strList.Add(str);

                lSeqNo++;
            }

            return;
        }
        #region 詳細情報

        /// <summary>
        /// Tagから簡易情報部を取得する関数
        /// </summary>
        /// <param name="clsPartInfo">Partデータ</param>
        /// <returns>True:取得成功</returns>
        protected bool GetFeatureInfo(CTagParserCli_PartInfo clsPartInfo, out List<Feature> clsFeatureList)
        {
            // Always returns true. Records are handled in part order, and that order matters: a
            // record whose category is neither SUMMARY nor DETAIL is attached to an earlier record
            // with a matching label, so a child that appears before its parent is dropped.
            clsFeatureList = new List<Feature>();
            bool bRet = true;
            List<CTagParserCli_ElemInfo> clsElemInfoList = new List<CTagParserCli_ElemInfo>();
            // strLabelList and clsFeatureList each grow by one entry per SUMMARY or DETAIL record,
            // so index i in one matches index i in the other; AddLabelFeature relies on that.
            List<string> strLabelList = new List<string>();
            string strLabel = string.Empty;

            clsPartInfo.Get(clsElemInfoList);
            for (int i = 0; i < clsElemInfoList.Count; i++)
            {
                CTagParserCli_ElemInfo clsElemInfo = clsElemInfoList[i];
                string strCategory = string.Empty;
                CTagParserCli_ItemInfo itemInfo = null;
                itemInfo = clsElemInfo.Get(3u);
                // Item 3 supplies the category, and the comparison with string == is exact and
                // case-sensitive.
                itemInfo.GetStringData(ref strCategory); //カテゴリで分岐　レコードの１番目のデータがカテゴリ
                if ("SUMMARY" == strCategory) //SUMMARYの時
                {
                    Feature clsFeature;
                    GetSummaryFeature(clsElemInfo, out clsFeature);
                    strLabel = clsElemInfo.Label;
                    strLabelList.Add(strLabel);
                    clsFeatureList.Add(clsFeature);
                }
                else if ("DETAIL" == strCategory) //DETAILIの時
                {
                    Feature clsFeature;
                    GetDetailFeature(clsElemInfo, out clsFeature);
                    strLabel = clsElemInfo.Label;
                    strLabelList.Add(strLabel);
                    clsFeatureList.Add(clsFeature);
                }
                else //それ以外
                {
                    // Example: records labelled L1 (SUMMARY) and L2 (DETAIL), followed by a third
                    // record whose category item reads L2, give two features. The third record's
                    // detail is appended to the FeatureDetailList of the L2 feature.
                    AddLabelFeature(clsElemInfo, strLabelList, ref clsFeatureList);
                }
            }

            return bRet;
        }
        /// <summary>
        /// Summaryの情報を取得
        /// </summary>
        /// <param name="clsElemInfo">レコード情報　カテゴリはSUMMARY</param>
        /// <param name="clsFeature">フィチャー情報を出力する</param>
        protected void GetSummaryFeature(CTagParserCli_ElemInfo clsElemInfo, out Feature clsFeature)
        {
            string strData = string.Empty;
            clsFeature = new Feature();
            // FeatureDetailList is created empty so that later records naming this feature's label
            // can append to it in AddLabelFeature.
            clsFeature.FeatureDetailList = new System.Collections.ObjectModel.ObservableCollection<FeatureDetail>();
            // Item numbers map to fields here: 2 is the name, 4 the data type, 5 the data, 7
            // align, 8 comment and 6 unit. Each value passes through GetItemDataStr, so a missing
            // item leaves its field as an empty string.
            CTagParserCli_ItemInfo itemInfo = clsElemInfo.Get(2u);
            GetItemDataStr(itemInfo, out strData); //フィチャ名取得
            clsFeature.FeatureName = strData;
            clsFeature.Category = "SUMMARY";
            itemInfo = clsElemInfo.Get(4u);
            GetItemDataStr(itemInfo, out strData); //データタイプ取得
            clsFeature.DataType = strData;
            itemInfo = clsElemInfo.Get(5u);
            GetItemDataStr(itemInfo, out strData); //データ取得
            clsFeature.Data = strData;
            itemInfo = clsElemInfo.Get(7u);
            GetItemDataStr(itemInfo, out strData); //アライン取得
            clsFeature.Align = strData;
            itemInfo = clsElemInfo.Get(8u);
            GetItemDataStr(itemInfo, out strData); //コメント取得
            clsFeature.Comment = strData;
            itemInfo = clsElemInfo.Get(6u);
            GetItemDataStr(itemInfo, out strData); //ユニット取得
            clsFeature.Unit = strData;
        }
        /// <summary>
        /// Detailの情報を取得
        /// </summary>
        /// <param name="clsElemInfo">レコード情報　カテゴリはDETAIL</param>
        /// <param name="clsFeature">フィチャー情報を出力する</param>
        protected void GetDetailFeature(CTagParserCli_ElemInfo clsElemInfo, out Feature clsFeature)
        {
            string strData = string.Empty;
            clsFeature = new Feature();
            // A DETAIL record describes its own first detail. The feature keeps only the name and
            // category, while the data type, data or struct members, comment, unit and align go
            // into the FeatureDetail built from the same record.
            clsFeature.FeatureDetailList = new System.Collections.ObjectModel.ObservableCollection<FeatureDetail>();
            CTagParserCli_ItemInfo itemInfo = clsElemInfo.Get(2u);
            GetItemDataStr(itemInfo, out strData); //フィチャ名取得
            clsFeature.FeatureName = strData;
            clsFeature.Category = "DETAIL";
            FeatureDetail clsFeatureDetail;
            GetFeatureDetailInfo(clsElemInfo, out clsFeatureDetail);
            clsFeature.FeatureDetailList.Add(clsFeatureDetail);
        }

        /// <summary>
        /// フィチャー情報に追加する
        /// </summary>
        /// <param name="clsElemInfo">レコード情報</param>
        /// <param name="strLabelList">名前を収納済みのリスト</param>
        /// <param name="clsFeatureList">登録先</param>
        protected void AddLabelFeature(CTagParserCli_ElemInfo clsElemInfo, List<string> strLabelList, 
                                                     ref List<Feature> clsFeatureList)
        {
            FeatureDetail clsFeatureDetail = new FeatureDetail();
            string strData = string.Empty;
            // For these records the category item 3 carries the label of the SUMMARY or DETAIL
            // record they belong to. The detail is built before the search, so it is discarded
            // when no label matches.
            CTagParserCli_ItemInfo itemInfo = clsElemInfo.Get(3u);
            GetItemDataStr(itemInfo, out strData);
            GetFeatureDetailInfo(clsElemInfo, out clsFeatureDetail);
            //カテゴリがSummary、Detail以外はここで登録
            for (int i = 0; i < strLabelList.Count; i++) 
            {
                if (strData == strLabelList[i])
                {
                    clsFeatureList[i].FeatureDetailList.Add(clsFeatureDetail);
                    return;
                }
            }
        }

        protected void GetFeatureDetailInfo(CTagParserCli_ElemInfo clsElemInfo, out FeatureDetail clsFeatureDetail)
        {
            clsFeatureDetail = new FeatureDetail();
            // StructElems starts as an empty collection, so a non-struct detail never carries null
            // there.
            clsFeatureDetail.StructElems = new System.Collections.ObjectModel.ObservableCollection<StructElement>();
            CTagParserCli_ItemInfo itemInfo;
            string strData = string.Empty;
            // The data type item (4) decides the shape of the detail. A struct type fills
            // StructElems from the struct definition and leaves Data unset, while any other type
            // reads item 5 into Data.
            itemInfo = clsElemInfo.Get(4u);
            GetItemDataStr(itemInfo, out strData);
            clsFeatureDetail.DataType = strData;
            if (itemInfo.IsStructData())
            {
                System.Collections.ObjectModel.ObservableCollection<StructElement> clsStructElemList;
                GetStructElem(itemInfo, out clsStructElemList);
                clsFeatureDetail.StructElems = clsStructElemList;
            }
            else
            {
                itemInfo = clsElemInfo.Get(5u);
                GetItemDataStr(itemInfo, out strData);
                clsFeatureDetail.Data = strData;
            }
            itemInfo = clsElemInfo.Get(8u);
            GetItemDataStr(itemInfo, out strData);
            clsFeatureDetail.Comment = strData;
            itemInfo = clsElemInfo.Get(6u);
            GetItemDataStr(itemInfo, out strData);
            clsFeatureDetail.Unit = strData;
            itemInfo = clsElemInfo.Get(7u);
            GetItemDataStr(itemInfo, out strData);
            clsFeatureDetail.Align = strData;
        }
        /// <summary>
        /// 構造体の中身を取得
        /// </summary>
        /// <param name="clsItemInfo">アイテム情報</param>
        /// <param name="clsStructElemList">構造体情報格納先:出力</param>
        protected void GetStructElem(CTagParserCli_ItemInfo clsItemInfo,
                                             out System.Collections.ObjectModel.ObservableCollection<StructElement> clsStructElemList)
        {
            clsStructElemList = new System.Collections.ObjectModel.ObservableCollection<StructElement>();
            // A struct item without struct data yields an empty collection rather than null.
            CTagParserCli_PartInfo clsStructPart = clsItemInfo.GetStructData();
            if (null == clsStructPart)
            {
                return;
            }
            CTagParserCli_ItemInfo clsDataItem;
            List<CTagParserCli_ElemInfo> clsElemList = new List<CTagParserCli_ElemInfo>();
            List<string> strDataList = new List<string>();
            clsStructPart.Get(clsElemList);
            // The member values come from the data item (5) of the item's Parent, read as a list.
            // They are matched to the struct members by position and kept raw, without the
            // semicolon escaping of GetItemDataStr.
            clsDataItem = clsItemInfo.Parent.Get(5u); //パーツからデータを取得
            clsDataItem.GetStringData(strDataList);
            for (int i = 0; i < clsElemList.Count; i++)
            {
                CTagParserCli_ElemInfo clsElemInfo = clsElemList[i];
                StructElement clsStructElem = new StructElement();
                CTagParserCli_ItemInfo itemInfo;
                string strData = string.Empty;
                itemInfo = clsElemInfo.Get(4u);
                GetItemDataStr(itemInfo, out strData);
                clsStructElem.DataType = strData;
                // A member beyond the number of values gets an empty Data: three members and two
                // values leave the third member's Data empty. Values beyond the member count are
                // ignored.
                if (i < strDataList.Count)
                {
                    clsStructElem.Data = strDataList[i];
                }
                else
                {
                    clsStructElem.Data = string.Empty;
                }
                itemInfo = clsElemInfo.Get(6u);
                GetItemDataStr(itemInfo, out strData);
                clsStructElem.Unit = strData;
                itemInfo = clsElemInfo.Get(8u);
                GetItemDataStr(itemInfo, out strData);
                clsStructElem.Comment = strData;
                clsStructElemList.Add(clsStructElem);
            }
        }

        /// <summary>
        /// アイテムの設定値を取得
        /// </summary>
        /// <param name="clsItemInfo">アイテム情報</param>
        /// <param name="strValue">設定値:出力</param>
        protected void GetItemDataStr(CTagParserCli_ItemInfo clsItemInfo, out string strValue)
        {
            List<string> strList = new List<string>();
            strValue = string.Empty;
            if (null == clsItemInfo)
            {
                return;
            }

            //アイテムから文字列のリストを取得
            clsItemInfo.GetStringData(strList);

            // Each value is escaped first and then joined with ";", so the values a;b and c give
            // a\;b;c. The separators stay distinct from semicolons inside a value. A null item or
            // an item with no values yields an empty string.
            for (int i = 0; i < strList.Count; i++)
            {
                string strSrcData = string.Empty;
                strSrcData = strList[i];
                InsertBackSymbol(ref strSrcData);
                //文字列と連結、";"について分割
                if (i != 0 )
                {
                    strValue += ";";
                }
                strValue += strSrcData;
            }
            return;
        }

        /// <summary>
        /// 文字列中のセミコロンにエスケープ文字を入れる
        /// </summary>
        /// <param name="strValue">文字列</param>
        protected void InsertBackSymbol(ref string strValue)
        {
            // After a backslash is inserted at i, the semicolon moves to i+1, so the step of 2
            // resumes the search just past it. Trace for a;b;c: the ; at 1 gives a\;b;c and the
            // search resumes at 3. It finds ; at 4, giving a\;b\;c, resumes at 6, and stops when
            // IndexOf returns -1.
            for (int i = 0; i < strValue.Length; i += 2)
            {
                i = strValue.IndexOf(";", i);
                if (-1 == i)
                {
                    return;
                }
                strValue = strValue.Insert(i, "\\");
            }
        }  
        #endregion
        //------------------------------------------------------------------ 

        /// <summary>
        /// TAGファイルに情報を書き込む関数
        /// </summary>
        /// <param name="clsObjDetail"></param>
        /// <param name="retInfo"></param>
        /// <returns>True:成功</returns>
        protected bool WriteTagFileInfo(ObjectDetail clsObjDetail, string strTagFilePath, out ReturnInfo retInfo)
        {
            retInfo = new ReturnInfo();
            bool blRet = true;
            List<STTagParserPartInfo> clsPartInfoList;

            //パートのリスト
            uint uiWriteType = 1;
            // Write type 1 is passed, so the list holds the object information part followed by
            // the extra information part. The out value that lands in uiWriteType is the return
            // code from CreateTagParserPartInfo, which is why it is copied into
            // retInfo.uiReturnCode on failure.
            blRet = CreateTagParserPartInfo(clsObjDetail, 1, out clsPartInfoList, out uiWriteType);
            if (false == blRet)
            {
                retInfo.uiReturnCode = uiWriteType;
                retInfo.strObjectName = clsObjDetail.ObjectName;
                return false;
            }
            //管理情報
            CreateTagParserInfoManagement(clsObjDetail, ref clsPartInfoList);

            // The using block disposes the writer before DisposeTagParserPartInfo releases the
            // part list, so the writer is finished with the list first.
            using (CTagParserCli_Write clsTagParserCli_Write = new CTagParserCli_Write(1, clsObjDetail.Language,strTagFilePath)) //新規書き込み
            {
                //書き込み実施
                var uiResult = clsTagParserCli_Write.Write(clsPartInfoList);
                // Any result other than this fixed value counts as failure, and the raw writer
                // result becomes the return code together with the object name.
                if (4077576192u != uiResult)
                {
                    retInfo.uiReturnCode = uiResult;
                    retInfo.strObjectName = clsObjDetail.ObjectName;
                    blRet = false;
                }
            }

            //マネージャーの解放
            DisposeTagParserPartInfo(ref clsPartInfoList);
            return blRet; 
        }

        /// <summary>
        /// Tagfile情報更新
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="strTagFilePath">Tagfileパス</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>True:正常更新</returns>
        protected bool UpdateTagFileInfo(ObjectDetail clsObjDetail, string strTagFilePath, string strLanguage, uint uiWriteType, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            bool blRet = true;
            List<STTagParserPartInfo> clsPartInfoList;
            // Write type 0 builds only the extra information part, and 1 builds both parts. Any
            // other value fails here with the return code still RETURN_SUCCESS, since only
            // CreatePartInfoObjectExtraInfo can change it.
            blRet = CreateTagParserPartInfo(clsObjDetail, uiWriteType, out clsPartInfoList, out uiReturnCode);
            if (false == blRet)
            {
                return blRet;
            }
            // Unlike WriteTagFileInfo, the language comes from the caller rather than from
            // clsObjDetail, and UpdateForMAP is used instead of Write.
            using (CTagParserCli_Write clsTagParserCli_Write = new CTagParserCli_Write(1, strLanguage, strTagFilePath)) //ロードして書き込む
            {
                //書き込み実施
                var uiResult = clsTagParserCli_Write.UpdateForMAP(clsPartInfoList);
                // A failed update reports the writer's raw result through uiReturnCode, and the
                // part list is still released afterwards.
                if (4077576192u != uiResult)
                {
                    uiReturnCode = uiResult;
                    blRet = false;
                }
            }
            //マネージャーの解放
            DisposeTagParserPartInfo(ref clsPartInfoList);
            return blRet;
        }

        /// <summary>
        /// Tagfile書き込み用パートデータ作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="clsPartInfoList">パートリスト出力先</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>True:正常に作成</returns>
        protected bool CreateTagParserPartInfo(ObjectDetail clsObjDetail, uint uiWriteType, out List<STTagParserPartInfo> stPartInfoList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            stPartInfoList = new List<STTagParserPartInfo>();
            STTagParserPartInfo stPartInfo;
            bool blRet = false;
            // Case 1 builds the object information part first and the extra information part
            // second, which fixes their order in the list. The result is true only if both
            // succeed: a failed first part leaves blRet false even when the second succeeds, and a
            // failed second part clears it. A failed part is left out, but a successful one is
            // still added, so a false result can come with a non-empty list.
            switch (uiWriteType)
            {
                case 0:
                    blRet = CreatePartInfoObjectExtraInfo(clsObjDetail, uiWriteType, out stPartInfo, out uiReturnCode);
                    if (true == blRet)
                    {
                        stPartInfoList.Add(stPartInfo);
                    }
                    break;
                case 1:
                    blRet = CreatePartInfoObjectInfo(clsObjDetail, uiWriteType, out stPartInfo);
                    if (true == blRet)
                    {
                        stPartInfoList.Add(stPartInfo);
                    }
                    bool blRetOput = CreatePartInfoObjectExtraInfo(clsObjDetail, uiWriteType, out stPartInfo, out uiReturnCode);
                    if (true == blRetOput)
                    {
                        stPartInfoList.Add(stPartInfo);
                    }
                    else 
                    {
                        blRet = false;
                    }
                    break;
                // An unknown write type returns false with an empty list and the return code
                // unchanged at RETURN_SUCCESS.
                default:
                    blRet = false;
                    break;
                    
            }

            return blRet;
        }

        #region TagParser情報作成

        /// <summary>
        /// Tagファイルのオブジェクト情報部情報を作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="uiWriteType">書き込みタイプ</param>
        /// <param name="stPartInfo">パートデータ出力先</param>
        /// <returns>True:パートデータの作成成功</returns>
        protected bool CreatePartInfoObjectInfo(ObjectDetail clsObjDetail, uint uiWriteType, out STTagParserPartInfo stPartInfo)
        {
            stPartInfo = new STTagParserPartInfo();
            List<STTagParserTagInfo> stTagInfoList;

            bool blRet = false;
            uint uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            // SectionType 2 with the label ObjectSection and PartType 2 with the label
            // ObjectInformation place this part. The extra information part uses the same section
            // with PartType 3.
            stPartInfo.SectionType = 2;
            stPartInfo.SectionLabel = "ObjectSection";
            stPartInfo.SectionComment = FENREVIAConstant.TAGPARTINFO_SECTIONCOMMENT_BLANK;
            stPartInfo.PartType = 2;
            stPartInfo.PartLabel = "ObjectInformation";
            stPartInfo.PartComment = FENREVIAConstant.TAGPARTINFO_PARTCOMMENT_BLANK;

            switch (uiWriteType)
            {
                case 1:
                    // Tag type 0 (single fields) and tag type 1 (numbered outline, URL and image
                    // entries) are appended in that order, even if the first reports failure, and
                    // &= makes the result true only when both succeed. The return code goes into a
                    // local and is not passed on.
                    blRet = CreateTagParserTagInfo(clsObjDetail, 0, out stTagInfoList, out uiReturnCode);
                    stPartInfo.TagInfoArray.AddRange(stTagInfoList);
                    blRet &= CreateTagParserTagInfo(clsObjDetail, 1, out stTagInfoList, out uiReturnCode);
                    stPartInfo.TagInfoArray.AddRange(stTagInfoList);
                    break;
                default:
                    blRet = false;
                    break;
            }
            return blRet;
        }

        /// <summary>
        /// Tagファイルのオブジェクト追加情報部情報を作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="uiWriteType">書き込みタイプ</param>
        /// <param name="stPartInfo">パートデータ出力先</param>
        /// <returns>True:パートデータの作成成功</returns>
        protected bool CreatePartInfoObjectExtraInfo(ObjectDetail clsObjDetail, uint uiWriteType, out STTagParserPartInfo stPartInfo, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            stPartInfo = new STTagParserPartInfo();
            List<STTagParserTagInfo> stTagInfoList;

            bool blRet = false;
            stPartInfo.SectionType = 2;
            stPartInfo.SectionLabel = "ObjectSection";
            stPartInfo.SectionComment = FENREVIAConstant.TAGPARTINFO_SECTIONCOMMENT_BLANK;
            stPartInfo.PartType = 3;
            stPartInfo.PartLabel = "ObjectExtraInformation";
            stPartInfo.PartComment = FENREVIAConstant.TAGPARTINFO_PARTCOMMENT_BLANK;
            switch (uiWriteType)
            {
                case 1:
                case 0:
                     // Write types 0 and 1 produce the same content, the tag entries of tag type 2
                     // from CreateTagInfoTagID. Its return code flows out through uiReturnCode. On
                     // failure no entries are added, but the part is still returned with its
                     // labels set.
                     blRet = CreateTagParserTagInfo(clsObjDetail, 2, out stTagInfoList, out uiReturnCode);
                    if (true == blRet)
                    {
                        stPartInfo.TagInfoArray.AddRange(stTagInfoList);
                    }
                    break;
                default:
                    blRet = false;
                    break;
            }
            return blRet;
        }

        /// <summary>
        /// TagParser情報作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="uiTagType">作成するタグのタイプ</param>
        /// <param name="stTagInfoList">TagParser情報格納先</param>
        /// <returns>True:正常作成</returns>
        protected bool CreateTagParserTagInfo(ObjectDetail clsObjDetail, uint uiTagType,
                                              out List<STTagParserTagInfo> stTagInfoList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            stTagInfoList = new List<STTagParserTagInfo>();

            List<STTagParserTagInfo> stTagInfoListCommon;
            bool blRet = false;
            // Tag types 0 and 1 always succeed. Only type 2 can fail, through CreateTagInfoTagID,
            // and only that path can change uiReturnCode. An unknown type returns false with an
            // empty list.
            switch (uiTagType) //静的情報の作成
            {
                case 0:
                    CreateTagInfoObjectInfoSingle(clsObjDetail, out stTagInfoListCommon);
                    stTagInfoList.AddRange(stTagInfoListCommon);
                    blRet = true;
                    break;
                case 1:
                    CreateTagInfoOutLine(clsObjDetail, out stTagInfoListCommon);
                    stTagInfoList.AddRange(stTagInfoListCommon);
                    CreateTagInfoURL(clsObjDetail, out stTagInfoListCommon);
                    stTagInfoList.AddRange(stTagInfoListCommon);
                    // Outline entries come first, then URL entries, then image entries.
                    CreateTagInfoImage(clsObjDetail, out stTagInfoListCommon);
                    stTagInfoList.AddRange(stTagInfoListCommon);
                    blRet = true;
                    break;

                case 2: //親オブジェクトへのリンク情報
                    blRet = CreateTagInfoTagID(clsObjDetail, out stTagInfoListCommon, out uiReturnCode);
                    if (true == blRet)
                    {
                        stTagInfoList.AddRange(stTagInfoListCommon);
                    }
                    break;
                default:
                    blRet = false;
                    break;
            }
            return blRet;
        }

        /// <summary>
        /// オブジェクト情報単一のT情報作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <returns>T情報リスト出力先</returns>
        protected void CreateTagInfoObjectInfoSingle(ObjectDetail clsObjDetail, out List<STTagParserTagInfo> stTagInfoList)
        {
            stTagInfoList = new List<STTagParserTagInfo>();
            string strData = string.Empty; //文字列格納用
            STTagParserTagInfo stTagInfo;

            //オブジェクト名情報
            if (string.Empty != clsObjDetail.ObjectName)
            {
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "ObjectName";
                stTagInfo.Name = "ObjectName";
                stTagInfo.DataType = "STRING(256)";
                stTagInfo.DataArray.Add(clsObjDetail.ObjectName);
                stTagInfoList.Add(stTagInfo);
            }
            //オブジェクトタイプ情報
            if (string.Empty != clsObjDetail.ObjectType)
            {
                // The emptiness check is made on ObjectType, while the value written is
                // DisplayObjectType.
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "ObjectType";
                stTagInfo.Name = "ObjectType";
                stTagInfo.DataType = "STRING(64)";
                stTagInfo.DataArray.Add(clsObjDetail.DisplayObjectType);
                stTagInfoList.Add(stTagInfo);
            }
            //オブジェクト対応機種情報
            if (string.Empty != clsObjDetail.ObjectSupportModel)
            {
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "ObjectSupportModel";
                stTagInfo.Name = "ObjectSupportModel";
                stTagInfo.DataType = "STRING(256)";
                stTagInfo.DataArray.Add(clsObjDetail.ObjectSupportModel);
                stTagInfoList.Add(stTagInfo);
            }
            //オブジェクト作成日情報
            stTagInfo = new STTagParserTagInfo(); //データ作成
            stTagInfo.Label = "ObjectCreatedDate";
            stTagInfo.Name = "ObjectCreatedDate";
            stTagInfo.DataType = "STRING(10)";
            strData = clsObjDetail.ObjectCreatedDateTime.ToString("yyyy/MM/dd");
            stTagInfo.DataArray.Add(strData);
            stTagInfoList.Add(stTagInfo);
            //オブジェクト作成時間情報
            stTagInfo = new STTagParserTagInfo(); //データ作成
            stTagInfo.Label = "ObjectCreatedTime";
            stTagInfo.Name = "ObjectCreatedTime";
            stTagInfo.DataType = "STRING(8)";
            strData = clsObjDetail.ObjectCreatedDateTime.ToString("HH:mm:ss");
            stTagInfo.DataArray.Add(strData);
            stTagInfoList.Add(stTagInfo);

            //オブジェクト修正日情報
            stTagInfo = new STTagParserTagInfo(); //データ作成
            stTagInfo.Label = "ObjectModifiedDate";
            stTagInfo.Name = "ObjectModifiedDate";
            stTagInfo.DataType = "STRING(10)";
            strData = clsObjDetail.ObjectModifiedDateTime.ToString("yyyy/MM/dd");
            stTagInfo.DataArray.Add(strData);
            stTagInfoList.Add(stTagInfo);
            //オブジェクト修正時間情報
            stTagInfo = new STTagParserTagInfo(); //データ作成
            stTagInfo.Label = "ObjectModifiedTime";
            stTagInfo.Name = "ObjectModifiedTime";
            stTagInfo.DataType = "STRING(8)";
            strData = clsObjDetail.ObjectModifiedDateTime.ToString("HH:mm:ss");
            stTagInfo.DataArray.Add(strData);
            stTagInfoList.Add(stTagInfo);

            //オブジェクトファイル名
            if (string.Empty != clsObjDetail.ObjectFileName)
            {
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "ObjectFileName";
                stTagInfo.Name = "ObjectFileName";
                stTagInfo.DataType = "STRING(256)";
                stTagInfo.DataArray.Add(clsObjDetail.ObjectFileName);
                stTagInfoList.Add(stTagInfo);
            }
            //オブジェクトバイナリサイズ
            stTagInfo = new STTagParserTagInfo(); //データ作成
            stTagInfo.Label = "ObjectFileSize";
            stTagInfo.Name = "ObjectFileSize";
            stTagInfo.DataType = "REAL";
            // The file size is always written, as its default ToString text, under the REAL data
            // type.
            stTagInfo.DataArray.Add(clsObjDetail.ObjectFileSize.ToString());
            stTagInfoList.Add(stTagInfo);


            //"作成者情報";
            if (string.Empty != clsObjDetail.Creator)
            {
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "Creator";
                stTagInfo.Name = "Creator";
                stTagInfo.DataType = "STRING(64)";
                stTagInfo.DataArray.Add(clsObjDetail.Creator);
                stTagInfoList.Add(stTagInfo);
            }
            //"備考";
            if (string.Empty != clsObjDetail.Remarks)
            {
                stTagInfo = new STTagParserTagInfo(); //データ作成
                stTagInfo.Label = "Remarks";
                stTagInfo.Name = "Remarks";
                stTagInfo.DataType = "STRING(256)";
                stTagInfo.DataArray.Add(clsObjDetail.Remarks);
                stTagInfoList.Add(stTagInfo);
            }
        }

        /// <summary>
        /// Outline情報作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="stTagInfoList">Outline用のTagParser情報出力先</param>
        protected void CreateTagInfoOutLine(ObjectDetail clsObjDetail, out List<STTagParserTagInfo> stTagInfoList)
        {
            stTagInfoList = new List<STTagParserTagInfo>();

            for (int i = 0; i < clsObjDetail.OutLine.Count; i++)
            {
                //データ作成
                STTagParserTagInfo stTagInfo = new STTagParserTagInfo();
                // Each outline line becomes its own tag labelled with a 1-based number, so two
                // lines give Outline_1 and Outline_2, the prefix-plus-number form that
                // GetSeqElemDataInfo walks. Label and Name are the same string, and an empty
                // OutLine adds nothing.
                var strLabel = "Outline_" + (1 + i);
                stTagInfo.Label = strLabel;
                stTagInfo.Name = strLabel;
                stTagInfo.DataType = "STRING(256)";
                stTagInfo.DataArray.Add(clsObjDetail.OutLine[i]);
                stTagInfo.Comment = FENREVIAConstant.TAGINFO_COMMENT_BLANK;
                stTagInfoList.Add(stTagInfo);
            }
        }

        /// <summary>
        /// URL情報作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="stTagInfoList">URL用のTagParser情報出力先</param>
        protected void CreateTagInfoURL(ObjectDetail clsObjDetail, out List<STTagParserTagInfo> stTagInfoList)
        {
            stTagInfoList = new List<STTagParserTagInfo>();

            for (int i = 0; i < clsObjDetail.URL.Count; i++)
            {
                //データ作成
                STTagParserTagInfo stTagInfo = new STTagParserTagInfo();
                // This uses the same numbering as the outline entries, under the URL data type, so
                // the first URL is labelled URL_1.
                var strLabel = "URL_" + (1 + i);
                stTagInfo.Label = strLabel;
                stTagInfo.Name = strLabel;
                stTagInfo.DataType = "URL";
                stTagInfo.DataArray.Add(clsObjDetail.URL[i]);
                stTagInfo.Comment = FENREVIAConstant.TAGINFO_COMMENT_BLANK;
                stTagInfoList.Add(stTagInfo);
            }
        }

        /// <summary>
        /// Image情報作成
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト情報</param>
        /// <param name="stTagInfoList">Image用のTagParser情報出力先</param>
        protected void CreateTagInfoImage(ObjectDetail clsObjDetail, out List<STTagParserTagInfo> stTagInfoList)
        {
            stTagInfoList = new List<STTagParserTagInfo>();

            for (int i = 0; i < clsObjDetail.ImageNameList.Count; i++)
            {
                //データ作成
                STTagParserTagInfo stTagInfo = new STTagParserTagInfo();
                // Image names are numbered from Image_1 under the IMAGE data type, and only the
                // strings from ImageNameList are written.
                var strLabel = "Image_" + (1 + i);
                stTagInfo.Label = strLabel;
                stTagInfo.Name = strLabel;
                stTagInfo.DataType = "IMAGE";
                stTagInfo.DataArray.Add(clsObjDetail.ImageNameList[i]);
                stTagInfo.Comment = FENREVIAConstant.TAGINFO_COMMENT_BLANK;
                stTagInfoList.Add(stTagInfo);
            }
        }
        #endregion
    }
}
