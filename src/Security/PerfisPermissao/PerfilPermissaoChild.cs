/*
 * Represents one permission granted to a profile as an editable CSLA child object, keyed by
 * profile id, permission text and an optional instance id. Items come either from a data reader
 * row, which marks them old, or from NewPerfilPermissaoChild, which leaves them new. The owning
 * list then calls Insert or DeleteSelf on a connection it has opened. Both write paths call stored
 * procedures, send SQL NULL when InstanciaId is Guid.Empty, and turn SQL error 50000 into a
 * validation exception.
 */
using System;
using System.Data.SqlClient;
using OtimizaCoreSF;
using Csla;
using Csla.Data;

namespace FinanceiroLibrary.Security.PerfisPermissao
{
    [Serializable()]
    public class PerfilPermissaoChild : BusinessBase<PerfilPermissaoChild>
    {

        /// <summary>
        /// Has no setter; it is assigned only by the constructors and FetchObject.
        /// </summary>
        private Guid _perfilId = Guid.Empty;

        [System.ComponentModel.DataObjectField(true, false)]
        public Guid PerfilId
        {
            get { return _perfilId; }
        }

        private string _permissao = String.Empty;

        [System.ComponentModel.DataObjectField(true, false)]
        public string Permissao
        {
            get { return _permissao; }
            set
            {
                // Null is treated as empty and whitespace is trimmed, so " X " and "X" are equal.
                // PropertyHasChanged, which marks the object dirty, runs only on a real change.
                if (value == null) value = string.Empty;
                value = value.Trim();
                if (_permissao.Equals(value) == false)
                {
                    _permissao = value;
                    PropertyHasChanged("Permissao");
                }
            }
        }

        private Guid _instanciaId = Guid.Empty;

        /// <summary>
        /// Instancia na qual o acesso será concedido
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public Guid InstanciaId
        {
            get { return _instanciaId; }
            set
            {
                // As with Permissao, only a different value marks the object changed.
                if (_instanciaId.Equals(value) == false)
                {
                    this._instanciaId = value;
                    PropertyHasChanged("InstanciaId");
                }
            }
        }

        #region Inicialização
        protected override object GetIdValue()
        {
            // Joins the three key parts with colons, so this id changes whenever Permissao or
            // InstanciaId is edited.
            return string.Format("{0}:{1}:{2}", _perfilId, _permissao, this._instanciaId);
        }

        #endregion

        #region  Factory Methods

        public static PerfilPermissaoChild GetPerfilPermissaoChild(SafeDataReader dr)
        {
            return new PerfilPermissaoChild(dr);
        }

        /// <summary>
        /// Internal, so new items are created only within this assembly. The permission text is
        /// stored without the trimming that the Permissao setter applies.
        /// </summary>
        internal static PerfilPermissaoChild NewPerfilPermissaoChild(Guid perfilId, string permissao, Guid instanciaId)
        {
            return new PerfilPermissaoChild(perfilId, permissao, instanciaId);
        }

        #region Critérios [nested class]
        [Serializable()]
        private class Criteria
        {
            public Guid PerfilId = Guid.Empty;

            public Criteria(Guid perfilId)
            {
                this.PerfilId = perfilId;
            }
        }
        #endregion

        #region  Construtores
        private PerfilPermissaoChild(Guid perfilId, string permissao, Guid instanciaId)
        {
            _perfilId = perfilId;
            _permissao = permissao;
            _instanciaId = instanciaId;
            // A new CSLA business object starts out new and dirty, so Insert will write this item
            // on the next update.
            ValidationRules.CheckRules();
        }

        private PerfilPermissaoChild(Guid usuarioId)
        {
            _perfilId = usuarioId;
            ValidationRules.CheckRules();
        }

        private PerfilPermissaoChild(SafeDataReader dr)
        { Fetch(dr); }

        #endregion
        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
            // MarkOld runs before validation, so a fetched item is neither new nor dirty and
            // Insert will skip it.
            MarkOld();
            ValidationRules.CheckRules();

            FetchChildren(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                _perfilId = dr.GetGuid("PerfilId");
                _permissao = dr.GetString("Permissao");
                this._instanciaId = dr.GetGuid("InstanciaId");
            }
            catch (Exception ex)
            {
                // Any read failure, such as a missing column, is wrapped in a DataReaderException.
                throw new Csla.DataReaderException(ex);
            }
        }


        private void FetchChildren(SafeDataReader dr)
        {
        }

        internal void Insert(CoreLibrary.OtmSqlConnection cn)
        {
            // Clean objects are skipped. After a successful insert, MarkOld makes the item old and
            // clean, so a second update does not insert it again.
            if (IsDirty == false) return;
            ExecuteInsert(cn);
            MarkOld();
            UpdateChildren(cn);
        }

        private void ExecuteInsert(CoreLibrary.OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PerfisPermissao_Add";
                AddInsertParameters(cm);
                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void AddInsertParameters(CoreLibrary.OtmSqlCommand cm)
        {
            cm.Parameters.AddWithValue("@PerfilId", _perfilId);
            cm.Parameters.AddWithValue("@Permissao", _permissao);

            // Guid.Empty stands for "no instance" and is sent as SQL NULL. The parameter is
            // explicitly typed as uniqueidentifier because its value carries no type.
            if (this._instanciaId != Guid.Empty)
            {
                cm.Parameters.AddWithValue("@InstanciaId", this._instanciaId);
            }
            else
            {
                cm.Parameters.Add("@InstanciaId", System.Data.SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
            }
        }

        private void UpdateChildren(CoreLibrary.OtmSqlConnection cn)
        {
        }

        internal void DeleteSelf(CoreLibrary.OtmSqlConnection cn)
        {
            // Only a dirty item that is already stored is deleted, since a new item has no row to
            // remove. After the delete, MarkNew flags the object as new again.
            if (!IsDirty) return;
            if (IsNew) return;
            ExecuteDelete(cn);
            MarkNew();
        }

        private void ExecuteDelete(CoreLibrary.OtmSqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandType = System.Data.CommandType.StoredProcedure;
                cm.CommandText = "Financeiro_PerfisPermissao_Delete";
                cm.Parameters.AddWithValue("@PerfilId", this._perfilId);
                cm.Parameters.AddWithValue("@Permissao", this._permissao);
                if (this._instanciaId != Guid.Empty)
                {
                    cm.Parameters.AddWithValue("@InstanciaId", this._instanciaId);
                }
                else
                {
                    // Uses the same null mapping as the insert, so the delete matches a row that
                    // was stored without an instance.
                    cm.Parameters.Add("@InstanciaId", System.Data.SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
                }

                try
                {
                    cm.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    CheckDataBaseRules(ex);
                }
            }
        }

        private void CheckDataBaseRules(SqlException ex)
        {
            // Error number 50000 is what SQL Server RAISERROR uses for an ad hoc message, so those
            // errors become validation exceptions that carry the database message. Any other
            // SqlException is thrown on unchanged.
            if (ex.Number == 50000)
            {
                throw new Csla.DatabaseValidationException(ex.Message);
            }
            else
            {
                throw ex;
            }
        }
        #endregion
    }
}
