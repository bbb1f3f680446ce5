/*
 * Maintains the rows that link an object ID to tag IDs, through a UseTagDetailContext created on a
 * caller-supplied connection. The delete and update methods only stage changes in the context. The
 * changes reach the database when Save runs, either called directly or through Update with bCommit
 * true. Update replaces an object's whole tag set: it stages removal of the existing rows and the
 * addition of new rows built from the ObjectOutline's UseTagDetail entries. A caller can wrap
 * several calls in BeginTransaction followed by Commit or Rollback, all on the same context.
 */
using IQAPDBService.DataModel;
using IQAPDBService.DBContext;
using IQAPDBService.Util;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data.Entity;
using MiroMex.DataModel;


namespace IQAPDBService.Repository
{
    /// <summary>
    /// Owns its context and any transaction, so each instance must be disposed when work is done;
    /// the finalizer frees neither.
    /// </summary>
    public class UseTagDetailModelRepository : IDisposable
    {
        #region field members

        /// <summary>
        /// Set by BeginTransaction and read by Commit and Rollback.
        /// </summary>
        DbContextTransaction m_dbTransaction = null;

        /// <summary>
        /// データベースコネクション
        /// </summary>
        UseTagDetailContext _context;
        /// <summary>
        /// Dispose
        /// </summary>
        private bool _disposed;
        #endregion

        #region properties
        /// <summary>
        /// データベースコネクション
        /// </summary>
        private UseTagDetailContext context
        {
            get { return _context; }
        }
        #endregion

        #region constractor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">DBConnection</param>
        public UseTagDetailModelRepository(DbConnection connection)
        {
            try
            {
                _context = new UseTagDetailContext(connection);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~UseTagDetailModelRepository()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposeのコアメソッド
        /// </summary>
        /// <param name="disposing">真：開放済み, 偽：未開放済み</param>
        protected virtual void Dispose(bool disposing)
        {
            // The context is disposed before the transaction, and both fields are set to null.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (this._context != null)
                    {
                        this._context.Dispose();
                        this._context = null;
                    }

                    if (m_dbTransaction != null)
                    {
                        m_dbTransaction.Dispose();
                        m_dbTransaction = null;
                    }
                }
                _disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// 全取得
        /// </summary>
        /// <param name="lstUseTagDetailModels">使用ユーザ定義タグ明細情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindAll(out  List<UseTagDetailModel> lstUseTagDetailModels, out uint uiReturnCode)
        {
            // Loads every row with no DelFlg filter; on failure the list is null.
            lstUseTagDetailModels = null;
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                lstUseTagDetailModels = context.UseTagDetailModels.ToList();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// One SaveChanges call writes every add and remove staged in this context, including those
        /// staged by earlier calls with bCommit false.
        /// </summary>
        public Boolean Save(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                context.SaveChanges();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// オブジェクトIdで使用ユーザ定義タグ明細情報の削除
        /// </summary>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean DeletebyObjectID(Int64 lObjectID, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;
            List<UseTagDetailModel> lstUseTagDetailModels = null;

            try
            {
                // RemoveRange only marks the loaded rows as deleted in the context; nothing leaves
                // the database until Save. An object ID with no rows gives an empty list, which
                // removes nothing and still returns true.
                lstUseTagDetailModels = context.UseTagDetailModels.Where(temp => temp.ObjectID == lObjectID).ToList();

                if (lstUseTagDetailModels != null)
                {
                    context.UseTagDetailModels.RemoveRange(lstUseTagDetailModels);
                }
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// カテゴリIDで使用ユーザ定義タグ明細情報の削除
        /// </summary>
        /// <param name="lCategoryID">タグID</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean DeletebyCategoryID(Int64 lCategoryID, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;
            List<UseTagDetailModel> lstUseTagDetailModels = null;

            try
            {
                // Filters on TagID, so lCategoryID is matched against tag IDs; every object's link
                // to that tag is marked for removal, pending Save.
                lstUseTagDetailModels = context.UseTagDetailModels.Where(temp => temp.TagID == lCategoryID).ToList();

                if (lstUseTagDetailModels != null)
                {
                    context.UseTagDetailModels.RemoveRange(lstUseTagDetailModels);
                }
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 使用ユーザ定義タグ明細情報の更新
        /// </summary>
        /// <param name="objUpdate">使用ユーザ定義タグ明細情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean Update(ObjectOutline objUpdate, Boolean bCommit, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            // A null argument is rejected before any staging, with DB_ARGUMENT_ERROR.
            if (objUpdate == null)
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_ARGUMENT_ERROR;
                return false;
            }

            try
            {
                //①　オブジェクトIdで使用ユーザ定義タグ明細情報の削除
                bReturn = DeletebyObjectID(objUpdate.ObjectID, out uiReturnCode);
                // If the delete step failed, its return code is passed back unchanged and no new
                // rows are staged.
                if (!bReturn)
                {
                    return bReturn;
                }

                //②　使用ユーザ定義タグ明細情報毎に登録
                List<UseTagDetailModel> lstNewModels = new List<UseTagDetailModel>();
                UseTagDetailModel useTagDetailModel = null;

                // Each new row takes ObjectID from objUpdate, not from the detail entry. Example:
                // object 5 has rows for tags 1 and 2 and is updated with entries for tags 2 and 3;
                // rows 1 and 2 are marked deleted, rows 2 and 3 are added, and after Save the
                // object has tags 2 and 3. If UseTagDetail is null the loop throws, which is
                // reported as DB_EXCEPTION_ERROR.
                foreach (UseTagDetail temp in objUpdate.UseTagDetail)
                {
                    useTagDetailModel = new UseTagDetailModel
                    {
                        ObjectID = objUpdate.ObjectID,
                        TagID = temp.TagID,
                        UpdateDate = temp.UpdateDate,
                        UpdateTime = temp.UpdateTime
                    };

                    lstNewModels.Add(useTagDetailModel);
                }

                if (0 < lstNewModels.Count)
                {
                    context.UseTagDetailModels.AddRange(lstNewModels);
                }

                // With bCommit false, the staged removals and additions wait in the context for a
                // later Save; otherwise Save's result and code become this method's.
                if (bCommit)
                {
                    bReturn = Save(out uiReturnCode);
                }
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Starts a transaction on the context's connection; SaveChanges calls made afterwards on
        /// this context run inside it until Commit or Rollback.
        /// </summary>
        public Boolean BeginTransaction(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            try
            {
                m_dbTransaction = context.Database.BeginTransaction();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                return false;
            }

            return true;
        }

        public Boolean Commit(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            try
            {
                // BeginTransaction must run first; otherwise m_dbTransaction is null and the
                // exception is reported as DB_EXCEPTION_ERROR. The transaction object is kept
                // until Dispose.
                m_dbTransaction.Commit();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                return false;
            }

            return true;
        }

        public Boolean Rollback(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            try
            {
                // Undoes what Save wrote inside the transaction; it does not clear changes still
                // staged in the context.
                m_dbTransaction.Rollback();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                return false;
            }

            return true;
        }

    }
}
