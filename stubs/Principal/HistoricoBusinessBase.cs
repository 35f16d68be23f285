// Stand-in for PrincipalLibrary.Historicos.HistoricoBusinessBase<T> of the maker's Principal module: the business base
// of the objects whose changes the Principal module keeps a history of. LogCustomInfo notes an entry; NotifyUpdated
// writes the noted entries to Principal_Historicos (stubs/database/) and StoreFields takes the object's state as stored,
// with nothing left to write. Save does both after saving.
using System;
using System.Collections.Generic;
using CoreLibrary;
using OtimizaCsla.HistoryLogging;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoBusinessBase<T> : Csla.BusinessBase<T> where T : HistoricoBusinessBase<T>
    {
        [NonSerialized]
        private List<string[]> _historico;

        /// <summary>Notes an entry of the object's history (operation, property, text), written on the next save.</summary>
        public void LogCustomInfo(OperationTypes operacao, string propriedade, string informacao)
        {
            if (_historico == null) _historico = new List<string[]>();
            _historico.Add(new[] { operacao.ToString(), propriedade ?? string.Empty, informacao ?? string.Empty });
        }

        /// <summary>Saves the object, then writes the history entries noted for it.</summary>
        public override T Save()
        {
            var salvo = base.Save();
            NotifyUpdated();
            StoreFields();
            return salvo;
        }

        /// <summary>The object was updated: writes the history entries noted for it.</summary>
        protected void NotifyUpdated()
        {
            if (_historico == null || _historico.Count == 0) return;
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                foreach (var entrada in _historico)
                {
                    using (var cm = cn.CreateCommand())
                    {
                        cm.CommandText = "INSERT INTO dbo.Principal_Historicos (Id, Objeto, ObjetoId, Operacao, Propriedade, Informacao, Usuario, DataHora) " +
                                         "VALUES (@Id, @Objeto, @ObjetoId, @Operacao, @Propriedade, @Informacao, @Usuario, @DataHora)";
                        cm.Parameters.AddWithValue("@Id", Guid.NewGuid());
                        cm.Parameters.AddWithValue("@Objeto", typeof(T).Name);
                        cm.Parameters.AddWithValue("@ObjetoId", Convert.ToString(GetIdValue()));
                        cm.Parameters.AddWithValue("@Operacao", entrada[0]);
                        cm.Parameters.AddWithValue("@Propriedade", entrada[1]);
                        cm.Parameters.AddWithValue("@Informacao", entrada[2]);
                        cm.Parameters.AddWithValue("@Usuario", Csla.ApplicationContext.User.Identity.Name);
                        cm.Parameters.AddWithValue("@DataHora", DateTime.Now);
                        cm.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>The object was deleted: writes the history entries noted for it.</summary>
        protected void NotifyDeleted()
        {
            NotifyUpdated();
        }

        /// <summary>The object's current state is the stored one: no history entry is left to write.</summary>
        protected void StoreFields()
        {
            if (_historico != null) _historico.Clear();
        }
    }
}
