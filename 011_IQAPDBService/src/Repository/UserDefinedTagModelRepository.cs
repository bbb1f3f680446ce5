/*
 * Reads and edits user-defined tag rows through a UserDefinedTagContext created on a
 * caller-supplied connection. Lookups cover all rows, one tag by ID, and only rows whose DelFlg is
 * 0. Add and Update stage changes in the context, and Save writes them, either called directly or
 * through bCommit true. Update copies the name, RGB color and deleted state from a UserDefinedTag
 * onto the tracked row; this class has no removal, so a tag is marked deleted through DelFlg.
 * BeginTransaction, Commit and Rollback let a caller group several saves into one database
 * transaction.
 */
using MiroMex;
using MiroMex.DataModel;
using IQAPDBService.DataModel;
using IQAPDBService.DBContext;
using IQAPDBService.Util;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data.Entity;

namespace IQAPDBService.Repository
{
    /// <summary>
    /// ユーザ定義タグ情報対応リポジトリクラス
    /// </summary>
    public class UserDefinedTagModelRepository : IDisposable
    {
        #region field members

        /// <summary>
        /// データベースコネクション
        /// </summary>
        UserDefinedTagContext _context;

        /// <summary>
        /// Set by BeginTransaction and read by Commit and Rollback; Dispose releases it after the
        /// context.
        /// </summary>
        DbContextTransaction m_dbTransaction = null;

        /// <summary>
        /// Dispose
        /// </summary>
        private bool _disposed;
        #endregion

        #region properties
        /// <summary>
        /// データベースコネクション
        /// </summary>
        private UserDefinedTagContext context
        {
            get { return _context; }
        }
        #endregion

        #region constractor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">DBConnection</param>
        public UserDefinedTagModelRepository(DbConnection connection)
        {
            try
            {
                _context = new UserDefinedTagContext(connection);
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
        ~UserDefinedTagModelRepository()
        {
            // Passes false, so nothing managed is released here; only an explicit Dispose frees
            // the context and transaction.
            Dispose(false);
        }

        /// <summary>
        /// Disposeのコアメソッド
        /// </summary>
        /// <param name="disposing">真：開放済み, 偽：未開放済み</param>
        protected virtual void Dispose(bool disposing)
        {
            // _disposed turns repeat calls into no-ops; after disposal context is null, and later
            // calls fail into their catch blocks.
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
        /// <param name="lstUserDefinedTagModels">ユーザ定義タグ情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindAll(out List<UserDefinedTagModel> lstUserDefinedTagModels, out uint uiReturnCode)
        {
            lstUserDefinedTagModels = null;
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                // Includes rows with any DelFlg value; FindActiveAll returns only rows with DelFlg
                // == 0.
                lstUserDefinedTagModels = context.UserDefinedTagModels.ToList();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// タグIDで取得
        /// </summary>
        /// <param name="lTagID">タグID</param>
        /// <param name="lstUserDefinedTagModel">ユーザ定義タグ情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindById(Int64 lTagID, out UserDefinedTagModel lstUserDefinedTagModel, out uint uiReturnCode)
        {
            lstUserDefinedTagModel = null;
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                // A missing tag is not a failure here: the out value is null, and true is returned
                // with OK, so callers must check for null. This differs from
                // ObjectOutlineModelRepository.FindById, which returns false.
                lstUserDefinedTagModel = context.UserDefinedTagModels.Find(lTagID);
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 使用中の全取得
        /// </summary>
        /// <param name="lstUserDefinedTagModels">ユーザ定義タグ情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindActiveAll(out List<UserDefinedTagModel> lstUserDefinedTagModels, out uint uiReturnCode)
        {
            lstUserDefinedTagModels = null;
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                // Only rows with DelFlg 0 count as in use; any other value is excluded.
                lstUserDefinedTagModels = context.UserDefinedTagModels.Where(temp => temp.DelFlg == 0).ToList();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// ユーザ定義タグ情報の追加
        /// </summary>
        /// <param name="objAdd">ユーザ定義タグ情報</param>
        /// <param name="bCommit">データベースコミット</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean Add(UserDefinedTagModel objAdd, Boolean bCommit, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            // A null argument returns DB_ARGUMENT_ERROR before the context is touched.
            if (objAdd == null)
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_ARGUMENT_ERROR;
                return false;
            }

            try
            {
                // Add only stages the row as new; with bCommit false it is written by a later
                // Save.
                context.UserDefinedTagModels.Add(objAdd);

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

        public Boolean Save(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            try
            {
                // One SaveChanges writes all pending adds and edits in this context, including
                // those staged by earlier calls with bCommit false; on failure the code becomes
                // DB_EXCEPTION_ERROR.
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
        /// ユーザ定義タグ情報の更新
        /// </summary>
        /// <param name="objUpdate">ユーザ定義タグ情報</param>
        /// <param name="bCommit">データベースコミット</param>
        /// <param name="uiReturnCode">戻り値</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean Update(UserDefinedTag objUpdate, Boolean bCommit, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            Boolean bReturn = true;

            if (objUpdate == null)
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_ARGUMENT_ERROR;
                return false;
            }

            try
            {
                // Find returns the tracked entity, so change tracking sees the assignments below
                // as modifications without an explicit attach. If no row has objUpdate.TagID, the
                // result is null, the first assignment throws, and the catch reports
                // DB_EXCEPTION_ERROR.
                UserDefinedTagModel objOutlineModel = context.UserDefinedTagModels.Find(objUpdate.TagID);

                objOutlineModel.TagName = objUpdate.TagName;
                objOutlineModel.TagColor_R = objUpdate.TagColorR;
                objOutlineModel.TagColor_G = objUpdate.TagColorG;
                objOutlineModel.TagColor_B = objUpdate.TagColorB;
                // Maps the bool to the integer column that FindActiveAll filters on: true becomes
                // 1 (hidden from active lists) and false becomes 0.
                objOutlineModel.DelFlg = objUpdate.DelFlg ? 1 : 0;

                // With bCommit false the edits wait in the context for a later Save; otherwise
                // Save's result and code are returned.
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

        public Boolean BeginTransaction(out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            try
            {
                // Starts a transaction on the context's connection; later SaveChanges calls on
                // this context run inside it until Commit or Rollback.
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
                // BeginTransaction must have run first; with no transaction the field is null, and
                // the exception is reported as DB_EXCEPTION_ERROR.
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
                // Undoes saves made inside the transaction; edits still staged in the context stay
                // tracked.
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
