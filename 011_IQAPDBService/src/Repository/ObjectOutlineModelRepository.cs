/*
 * Reads object outline rows through an ObjectOutlineContext built on a caller-supplied connection.
 * It offers lookups over all rows, one row by ID, the children of a parent ID, and a count of live
 * rows. Each query method returns true or false and puts a result code in an out parameter,
 * catching any exception rather than letting it escape. Rows whose DelFlg is not 0 count as
 * deleted and are left out unless the caller passes bDelObjFlg as true. The context lives as long
 * as the repository and is released by Dispose.
 */
using IQAPDBService.DataModel;
using IQAPDBService.DBContext;
using IQAPDBService.Util;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;


namespace IQAPDBService.Repository
{
    /// <summary>
    /// オブジェクト情報対応リポジトリクラス
    /// </summary>
    public class ObjectOutlineModelRepository : IDisposable
    {
        #region field members

        /// <summary>
        /// Released by Dispose if set; none of this class's query methods starts a transaction.
        /// </summary>
        DbContextTransaction m_dbTransaction = null;

        /// <summary>
        /// データベースコネクション
        /// </summary>
        ObjectOutlineContext _context;
        /// <summary>
        /// Dispose
        /// </summary>
        private bool _disposed;
        #endregion

        #region properties
        /// <summary>
        /// データベースコネクション
        /// </summary>
        private ObjectOutlineContext context
        {
            get { return _context; }
        }
        #endregion

        #region constractor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">DBConnection</param>
        public ObjectOutlineModelRepository(DbConnection connection)
        {
            // Any failure creating the context is rethrown unchanged, so no repository is returned
            // without a context.
            try
            {
                _context = new ObjectOutlineContext(connection);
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
        ~ObjectOutlineModelRepository()
        {
            // The finalizer passes false and releases nothing managed; the context and transaction
            // are freed only by an explicit Dispose call.
            Dispose(false);
        }

        /// <summary>
        /// Disposeのコアメソッド
        /// </summary>
        /// <param name="disposing">Dispose済みフラグ</param>
        protected virtual void Dispose(bool disposing)
        {
            // _disposed makes the second and later Dispose calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (this._context != null)
                    {
                        this._context.Dispose();
                        // After disposal, context returns null, so a later query throws inside its
                        // try block and reports DB_EXCEPTION_ERROR.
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
        /// Loads every row when bDelObjFlg is true, or only rows with DelFlg == 0 when false. On
        /// failure the out list stays the empty list created first, not null, with false and
        /// DB_EXCEPTION_ERROR.
        /// </summary>
        public Boolean FindAll(Boolean bDelObjFlg, out List<ObjectOutlineModel> lstObjectOutlineModels, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            lstObjectOutlineModels = new List<ObjectOutlineModel>();
            Boolean bReturn = true;

            try
            {
                if (bDelObjFlg)
                {
                    lstObjectOutlineModels = context.ObjectOutlineModels.ToList();
                }
                else
                {
                    lstObjectOutlineModels = context.ObjectOutlineModels.Where(temp => temp.DelFlg == 0).ToList();
                }
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;;
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// オブジェクトIDでオブジェクト情報の取得
        /// </summary>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <param name="objOutlineModel">オブジェクト情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindById(Int64 lObjectID, out ObjectOutlineModel objOutlineModel, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            objOutlineModel = null;
            Boolean bReturn = true;

            try
            {
                // Find returns an entity already tracked by this context if one has the key,
                // otherwise it queries by primary key; rows flagged as deleted are returned too,
                // since no DelFlg filter applies.
                objOutlineModel = context.ObjectOutlineModels.Find(lObjectID);

                // A missing ID counts as failure here: false with TargetDataNonExistent, kept
                // apart from a database error, which gives DB_EXCEPTION_ERROR.
                if(objOutlineModel == null)
                {
                    uiReturnCode = (uint)ReturnCode.TargetDataNonExistent;
                    bReturn = false;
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
        /// オブジェクトIDで子オブジェクト情報の取得
        /// </summary>
        /// <param name="lParentObjectID">親オブジェクトID</param>
        /// <param name="objOutlineModelList">オブジェクト情報</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean FindChildren(Int64 lParentObjectID, Boolean bDelObjFlg, out List<ObjectOutlineModel> objOutlineModelList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            // Starts null, so a caught exception leaves the caller a null list, while a parent
            // with no children gives an empty list and true.
            objOutlineModelList = null;
            Boolean bReturn = true;

            try
            {
                if (bDelObjFlg)
                {
                    objOutlineModelList = context.ObjectOutlineModels.Where(temp => temp.ParentObjectID == lParentObjectID).ToList();
                }
                else
                {
                    objOutlineModelList = context.ObjectOutlineModels.Where(temp => temp.ParentObjectID == lParentObjectID &&  temp.DelFlg == 0).ToList();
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
        /// オブジェクト情報件数の取得
        /// </summary>
        /// <param name="iCount">オブジェクト数</param>
        /// <param name="uiReturnCode">復帰コード</param>
        /// <returns>true：成功, false：失敗</returns>
        public Boolean GetObjectCount(out Int32 iCount, out uint uiReturnCode)
        {
            uiReturnCode = (uint)ReturnCode.OK;
            iCount = 0;
            Boolean bReturn = true;

            try
            {
                // Always excludes deleted rows, with no flag to include them; Count runs in the
                // database, so no rows are loaded. On failure iCount stays 0, so check the return
                // value to tell an empty table from an error.
                iCount = context.ObjectOutlineModels.Where(temp => temp.DelFlg == 0).Count();
            }
            catch
            {
                uiReturnCode = MiroMex.CommonDefine.RETURN_CODE.DB_EXCEPTION_ERROR;
                bReturn = false;
            }

            return bReturn;
        }
       
    }
}
