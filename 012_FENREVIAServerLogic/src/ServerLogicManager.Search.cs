/*
 * Runs searches and tag-parser preparation against one repository database. Each database method
 * builds a DBServiceManager, opens a connection with m_uiPostgrePort and m_uiRepositoryID, wraps
 * it in a repository inside a using block, and reports its outcome as a bool plus an out return
 * code. SearchInfo first loads every object outline to build the object-type list and, when
 * read-only folders are excluded, an ID set used to filter hits, then runs the repository search
 * and converts each remaining hit. The tag-parser helpers fill STTagParserTagInfo and
 * STTagParserPartInfo lists that DisposeTagParserPartInfo later releases, and ConvertDBVersionTo2
 * rewrites stored relative paths inside a single transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using FENREVIAServerLogic.DataModel;
using TagParserCliDll;
using IQAPSVNServerService;
using MiroMex.DataModel;

namespace FENREVIAServerLogic
{
    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>
        ///　タグパーサとタグIDの結合リストを作成する。
        ///　SVNパスは設定しない。
        /// </summary>
        /// <param name="clsObjDetail">オブジェクト明細</param>
        /// <param name="stTagInfoList">タグパーサタグID情報リスト</param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        protected bool CreateTagInfoTagID(ObjectDetail clsObjDetail, out List<STTagParserTagInfo> stTagInfoList, out UInt32 uiReturnCode)
        {
            //初期化
            stTagInfoList = new List<STTagParserTagInfo>();
            // The list and return code are set first, so the early exit for an object without tags
            // returns true with an empty list.
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            bool bret = true;

            //タグIDがない場合はここで処理終了する
            if (clsObjDetail.UseTagDetail == null || clsObjDetail.UseTagDetail.Count == 0)
            {
                return true;
            }

            //タグIDの画面情報を作成する。
            try
            {
                DBServiceManager dbMng = new DBServiceManager();
                // A failed connection check returns false and keeps the code that
                // CheckDBConnection produced.
                if (!dbMng.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiReturnCode, UInt32.MaxValue))
                {
                    return false;
                }
                using (UserDefinedTagModelRepository repo = new UserDefinedTagModelRepository(dbMng.GetConnection(m_uiPostgrePort, m_uiRepositoryID, UInt32.MaxValue)))
                {

                    List<UserDefinedTagModel> tags;
                    // All active tags are loaded once, and each used tag is then matched against
                    // this in-memory list rather than queried one by one.
                    bret = repo.FindActiveAll(out tags, out uiReturnCode);
                    if (!bret) return false;
                    
                    // Sorting comes before numbering, so the UserDefinedTag_n labels follow the
                    // sorted order of UseTagDetail.
                    clsObjDetail.SortUseTagDetail();

                    // tagCnt counts only matched tags, so labels have no gaps: used IDs A, B (not
                    // active) and C give UserDefinedTag_1 for A and UserDefinedTag_2 for C.
                    int tagCnt = 0;
                    foreach (var useTag in clsObjDetail.UseTagDetail)
                    {
                        // Used tag IDs with no active tag are skipped; if several active tags
                        // share an ID, First takes the name of the first one.
                        var list = tags.Where(temp => temp.TagID == useTag.TagID);
                        if (list != null && 0 < list.Count())
                        {
                            var tagInfo = new STTagParserTagInfo();
                            string label = "UserDefinedTag_" + (1 + tagCnt);
                            tagInfo.Label = label;
                            tagInfo.Name = list.First().TagName;
                            // Every tag entry is emitted as an INT holding the single value "1".
                            tagInfo.DataType = "INT";
                            tagInfo.DataArray.Add("1");
                            tagInfo.Comment = "";
                            stTagInfoList.Add(tagInfo);
                            tagCnt++;
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including one from GetConnection or the repository, is reported
                // as CANNOT_ACCESS_TO_DATABASE, and stTagInfoList keeps the entries added before
                // it.
                uiReturnCode = (uint)Def.def.DATABASE_RESULT_CODE.CANNOT_ACCESS_TO_DATABASE;
                return false;
            }
            return true;
        }





        /// <summary>
        /// 検索文字列からオブジェクトリストを返却する
        /// </summary>
        /// <param name="strSearchList">検索文字列リスト</param>
        /// <param name="bDelObjFlg">削除オブジェクト含むか否か</param>
        /// <param name="bReadOnlyFolderFlg">読取専用フォルダ含むか否か</param>
        /// <param name="objOutlineList">オブジェクトアウトラインリスト</param>
        /// <param name="strObjectTypeList">オブジェクトタイプリスト</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns></returns>
        public bool SearchInfo(List<string> strSearchList, bool bDelObjFlg, bool bReadOnlyFolderFlg, out List<ObjectDetail> objOutlineList, out List<string> strObjectTypeList, out List<UserDefinedTag> userDefinedTag, out uint uiReturnCode)
        {
            // All out values are assigned before the argument check, so callers get non-null lists
            // even when the method returns false.
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            objOutlineList = new List<ObjectDetail>();
            userDefinedTag = new List<UserDefinedTag>();
            strObjectTypeList = new List<string>();
            // A null or empty search list is rejected with ILLEGAL_ARGUMENT before any database
            // work.
            if (strSearchList == null || 0 >= strSearchList.Count)
            {
                uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.ILLEGAL_ARGUMENT;
                return false;
            }

            List<ObjectModel> objList = null;
            List<ObjectDetail> objAllOutlineList = null;
            ObjectDetail clsObjDetail = null;
            HashSet<long> exceptObjectIDSet = null;
            try
            {
                if (!bReadOnlyFolderFlg)
                {
                    // The set is only created on this branch; it is passed to the outline loader
                    // and consulted later to drop search hits whose ObjectID it contains.
                    exceptObjectIDSet = new HashSet<long>();
                    if (!GetAllObjectOutline(bDelObjFlg,
                                             bReadOnlyFolderFlg,
                                             exceptObjectIDSet,
                                             out objAllOutlineList,
                                             out userDefinedTag,
                                             out uiReturnCode))
                    {
                        return false;
                    }
                }
                else
                {
                    // On this branch exceptObjectIDSet stays null, which is why the filter below
                    // tests bReadOnlyFolderFlg first and short-circuits before touching the set.
                    if (!GetAllObjectOutline(bDelObjFlg,
                                             bReadOnlyFolderFlg,
                                             out objAllOutlineList,
                                             out userDefinedTag,
                                             out uiReturnCode))
                    {
                        return false;
                    }
                }

                // オブジェクトタイプ一覧作成処理
                IEnumerable<ObjectOutline> allObjs =
                    objAllOutlineList.Select(item => (ObjectOutline)item);
                // The type list comes from the full outline list, not from the search hits, so it
                // lists types of all loaded objects whatever the search matched.
                strObjectTypeList =
                    CreateDisplayObjectTypeList(allObjs)
                    .ToList();

                // オブジェクト検索処理
                DBServiceManager dbMng = new DBServiceManager();
                using (ObjectModelRepository repos = new ObjectModelRepository(dbMng.GetConnection(m_uiPostgrePort,
                                                                                                    m_uiRepositoryID,
                                                                                                    UInt32.MaxValue)))
                {
                    // ファイル情報を検索する。
                    if (!repos.SearchInfo(strSearchList, out objList, out uiReturnCode))
                    {
                        return false;
                    }
                    // 取得したオブジェクトアウトライン情報を戻り値用のリストに設定
                    foreach (var objModel in objList)
                    {
                        // With bReadOnlyFolderFlg true every hit is kept; otherwise hits whose ID
                        // is in the exclusion set are skipped.
                        if (bReadOnlyFolderFlg || !exceptObjectIDSet.Contains(objModel.ObjectID))
                        {
                            // The first failed conversion ends the search with false;
                            // objOutlineList still holds the objects converted before it.
                            if (!ConvertObjectModelToObjectDetail(objModel,
                                                                  out clsObjDetail,
                                                                  out uiReturnCode,
                                                                  true,
                                                                  objModel.ObjectID))
                            {
                                return false;
                            }
                            objOutlineList.Add(clsObjDetail);
                        }
                    }
                }
            }
            catch
            {
                // Exceptions, including those raised while the deferred type list is enumerated
                // above, map to CANNOT_ACCESS_TO_DATABASE.
                uiReturnCode = (uint)Def.def.DATABASE_RESULT_CODE.CANNOT_ACCESS_TO_DATABASE;
                return false;
            }

            return true;
        }


        /// <summary>
        /// ユーザ定義タグ情報を取得する。
        /// </summary>
        /// <param name="dbMng"></param>
        /// <param name="userDefinedTagList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        private bool GetUserDefinedTagList(DBServiceManager dbMng, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            userDefinedTagList = new List<UserDefinedTag>();
            // A null manager is rejected with ILLEGAL_ARGUMENT, and the empty list assigned above
            // is what the caller receives.
            if (dbMng == null)
            {
                uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.ILLEGAL_ARGUMENT;
                return false;
            }
            List<UserDefinedTagModel> userDefinedTagModelList = new List<UserDefinedTagModel>();
            bool bret = true;

            try
            {
                // 有効なユーザ定義タグを全件取得する
                using (UserDefinedTagModelRepository repos = new UserDefinedTagModelRepository(dbMng.GetConnection(m_uiPostgrePort,m_uiRepositoryID,UInt32.MaxValue)))
                {
                    // Only active tags are fetched, so a failure here returns false with the
                    // repository's code and an empty result list.
                    bret = repos.FindActiveAll(out userDefinedTagModelList, out uiReturnCode);
                    if (!bret) return false;

                    foreach (var model in userDefinedTagModelList)
                    {
                        // Each model is copied field by field; DelFlg is set to false because only
                        // active tags were read.
                        UserDefinedTag tag = new UserDefinedTag()
                        {
                            TagID = model.TagID,
                            TagName = model.TagName,
                            TagColorR = model.TagColor_R,
                            TagColorG = model.TagColor_G,
                            TagColorB = model.TagColor_B,
                            DelFlg = false,
                        };
                        userDefinedTagList.Add(tag);
                    }

                }
            }
            catch
            {
                uiReturnCode = (uint)Def.def.DATABASE_RESULT_CODE.CANNOT_ACCESS_TO_DATABASE;
                return false;
            }
            // bret can only be true here, since every failing path has already returned.
            return bret;
        }


        /// <summary>
        /// オブジェクトタイプ一覧を作成する。
        /// </summary>
        /// <param name="objOutlineList"></param>
        /// <param name="strObjectTypeList"></param>
        private void CreateObjectTypeList(List<ObjectOutline> objOutlineList, ref List<string> strObjectTypeList)
        {
            // A null input adds nothing; the target list must be non-null, because Add is called
            // on it directly.
            if (objOutlineList != null)
            {
                foreach (var objOutline in objOutlineList)
                {
                    // The walk is depth-first with each parent added before its children, and
                    // duplicates are kept: a root of type X with children Y and Z gives X, Y, Z.
                    strObjectTypeList.Add(objOutline.ObjectType);
                    if (objOutline.ObjectOutlineChildren!= null && 0 < objOutline.ObjectOutlineChildren.Count)
                    {
                        CreateObjectTypeList(objOutline.ObjectOutlineChildren.ToList(), ref strObjectTypeList);
                    }
                }
            }
        }

        // オブジェクトタイプ表示文字列一覧の作成
        private IEnumerable<string>
            CreateDisplayObjectTypeList<T>(IEnumerable<T> objs) where T : ObjectOutline
        {
            // The query is deferred: it runs only when enumerated, flattening each outline through
            // ObjectOutlineHelper.GetAllObjectList and yielding one DisplayObjectType per object,
            // duplicates included.
            return
                objs
                .SelectMany(x => ObjectOutlineHelper.GetAllObjectList<T>(x))
                .Select(x => x.DisplayObjectType);
        }

        // タグパーサ情報管理値作成処理
        private void
            CreateTagParserInfoManagement(ObjectDetail clsObjDetail,
                                          ref List<STTagParserPartInfo> stPartInfoList)
        {
            try
            {
                // A null target list leaves nothing to fill, so the method returns quietly.
                if(stPartInfoList == null)
                {
                    return;
                }

                DateTime dateTimeWork;
                STTagParserPartInfo stTagParserPartInfo = new STTagParserPartInfo();
                // This first instance is replaced before use; each tag below gets its own new
                // STTagParserTagInfo.
                STTagParserTagInfo stTagParserTagInfo = new STTagParserTagInfo();
                string setString = String.Empty;


                //セクション情報の書き込み
                stTagParserPartInfo.SectionType = 1;
                // All four management tags go into one part labelled ManagementInformation inside
                // the ManagementSection section.
                stTagParserPartInfo.SectionLabel = "ManagementSection";
                stTagParserPartInfo.SectionComment = "";


                //パート情報の書き込み
                //登録日、登録時刻
                stTagParserPartInfo.PartType = 1;
                stTagParserPartInfo.PartLabel = "ManagementInformation";
                stTagParserPartInfo.PartComment = "";

                stTagParserTagInfo = new STTagParserTagInfo();
                stTagParserTagInfo.Label = "RegistratedDate";
                stTagParserTagInfo.DataType = "STRING(10)";
                dateTimeWork = clsObjDetail.RegistratedDateTime;
                // The yyyy/MM/dd pattern has four year digits, two month digits, two day digits
                // and two separators, giving the 10 characters declared by STRING(10); in .NET
                // custom formats "/" is the current culture's date separator.
                setString = dateTimeWork.ToString("yyyy/MM/dd");
                stTagParserTagInfo.DataArray.Add(setString);
                stTagParserPartInfo.TagInfoArray.Add(stTagParserTagInfo);

                stTagParserTagInfo = new STTagParserTagInfo();
                stTagParserTagInfo.Label = "RegistratedTime";
                stTagParserTagInfo.DataType = "STRING(8)";
                dateTimeWork = clsObjDetail.RegistratedDateTime;
                // HH:mm:ss uses a 24-hour clock and is always 8 characters, matching STRING(8).
                setString = dateTimeWork.ToString("HH:mm:ss");
                stTagParserTagInfo.DataArray.Add(setString);
                stTagParserPartInfo.TagInfoArray.Add(stTagParserTagInfo);

                //タグファイル最終更新日、タグファイル最終更新時刻
                stTagParserTagInfo = new STTagParserTagInfo();
                stTagParserTagInfo.Label = "TagFileModifiedDate";
                stTagParserTagInfo.DataType = "STRING(10)";
                dateTimeWork = clsObjDetail.TagFileModifiedDateTime;
                setString = dateTimeWork.ToString("yyyy/MM/dd");
                stTagParserTagInfo.DataArray.Add(setString);
                stTagParserPartInfo.TagInfoArray.Add(stTagParserTagInfo);

                stTagParserTagInfo = new STTagParserTagInfo();
                stTagParserTagInfo.Label = "TagFileModifiedTime";
                stTagParserTagInfo.DataType = "STRING(8)";
                // This reads the property directly rather than through dateTimeWork, but it yields
                // the same HH:mm:ss string.
                setString = clsObjDetail.TagFileModifiedDateTime.ToString("HH:mm:ss");
                stTagParserTagInfo.DataArray.Add(setString);
                stTagParserPartInfo.TagInfoArray.Add(stTagParserTagInfo);

                // The part is added only after all four tags are built, so an exception leaves
                // stPartInfoList unchanged and is swallowed below.
                stPartInfoList.Add(stTagParserPartInfo);
            }
            catch
            {
                //何かしら問題が発生した時は登録状況のみ表示できなくても登録処理を続行する。
            }

        }

        /// <summary>
        /// タグパーサのパート情報とタグ情報を破棄する。
        /// </summary>
        /// <param name="stPartInfoList"></param>
        public void DisposeTagParserPartInfo(ref List<STTagParserPartInfo> stPartInfoList)
        {

            // Each tag is disposed before its owning part; the list keeps its disposed entries, so
            // callers must not reuse them, and a null list throws.
            foreach (var partInfo in stPartInfoList)
            {
                foreach (var tagInfo in partInfo.TagInfoArray)
                {
                    tagInfo.Dispose();
                }
                partInfo.Dispose();
            }
        }
        /// <summary>
        /// データバージョン2へ変換するメソッド。
        /// 
        /// UPDATE 処理実行時は m_DBServiceManager.CheckDBConnection() は実行しない。
        /// 
        /// </summary>
        /// <returns></returns>
        public bool ConvertDBVersionTo2(out UInt32 uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;

            bool bRet = true;

            List<ObjectModel> conv = null;

            // 変換対象オブジェクト全取得

            DBServiceManager dbMng = new DBServiceManager();
            // One repository and connection carry the whole conversion, so the read, the update,
            // Save and Commit all share one transaction.
            using (ObjectModelRepository repos = new ObjectModelRepository(dbMng.GetConnection(m_uiPostgrePort,
                                                                                                m_uiRepositoryID,
                                                                                                UInt32.MaxValue)))
            {
                try
                {
                    // Failures from here on replace the repository's own code with
                    // SERVER_RESULT_ERROR.
                    bRet = repos.BeginTransaction(out uiReturnCode);
                    if (!bRet)
                    {
                        uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                        return false;
                    }

                    bRet = repos.FindConvertDBDataTo2(out conv, out uiReturnCode);
                    if (!bRet)
                    {
                        uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                        return false;
                    }
                    // No rows to convert counts as success and returns before any update.
                    if (conv == null || conv.Count == 0)
                    {
                        return true;
                    }


                    string branchName;
                    foreach (var model in conv)
                    {
                        // The path is split on backslashes, and the first segment, minus its last
                        // two characters, is prepended as a new leading segment.
                        string[] relativePathArray = model.ObjectRelativePath.Split('\\');
                        // string.Count() is the LINQ character count: for "trunk01\a\b.txt" the
                        // first segment has 7 characters, Substring(0, 5) gives "trunk", and the
                        // path becomes "trunk\trunk01\a\b.txt".
                        branchName = relativePathArray.First().Substring(0, (relativePathArray.First().Count() - 2));
                        // A first segment shorter than two characters makes Substring throw, and
                        // that exception is handled by the rollback in the catch block.
                        model.ObjectRelativePath = branchName + '\\' + model.ObjectRelativePath;
                    }

                    // 変換 DB データをアップデートする
                    bRet = repos.UpdateConvertDBDataTo2(conv, out uiReturnCode);
                    if (!bRet)
                    {
                        repos.Rollback(out uiReturnCode);
                        uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                        return false;
                    }

                    // データベースをセーブする
                    bRet = repos.Save(out uiReturnCode);
                    if (!bRet)
                    {
                        repos.Rollback(out uiReturnCode);
                        uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                        return false;
                    }

                    bRet = repos.Commit(out uiReturnCode);
                    if (!bRet)
                    {
                        repos.Rollback(out uiReturnCode);
                        uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                        return false;
                    }
                }
                catch
                {
                    // Any exception rolls the transaction back, and the rollback's return code is
                    // then overwritten with SERVER_RESULT_ERROR.
                    repos.Rollback(out uiReturnCode);
                    uiReturnCode = (uint)Def.def.SERVERLOGIC_RESULT_CODE.SERVER_RESULT_ERROR;
                    return false;
                }
            }
            return true;
        }
    }
}
