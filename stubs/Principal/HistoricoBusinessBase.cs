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
    /// <summary>The history entries noted for one object (operation, property, text), until they are written.</summary>
    internal class HistoricoAnotacoes
    {
        private readonly List<string[]> _entradas = new List<string[]>();

        public void Anotar(string operacao, string propriedade, string informacao)
        {
            _entradas.Add(new[] { operacao, propriedade ?? string.Empty, informacao ?? string.Empty });
        }

        /// <summary>Writes the noted entries of the object to Principal_Historicos, then forgets them.</summary>
        public void Gravar(string connectionString, Type objeto, object objetoId)
        {
            if (_entradas.Count == 0) return;
            using (var cn = new OtmSqlConnection(connectionString))
            {
                cn.Open();
                foreach (var entrada in _entradas)
                {
                    using (var cm = cn.CreateCommand())
                    {
                        cm.CommandText = "INSERT INTO dbo.Principal_Historicos (Id, Objeto, ObjetoId, Operacao, Propriedade, Informacao, Usuario, DataHora) " +
                                         "VALUES (@Id, @Objeto, @ObjetoId, @Operacao, @Propriedade, @Informacao, @Usuario, @DataHora)";
                        cm.Parameters.AddWithValue("@Id", Guid.NewGuid());
                        cm.Parameters.AddWithValue("@Objeto", objeto.Name);
                        cm.Parameters.AddWithValue("@ObjetoId", Convert.ToString(objetoId));
                        cm.Parameters.AddWithValue("@Operacao", entrada[0]);
                        cm.Parameters.AddWithValue("@Propriedade", entrada[1]);
                        cm.Parameters.AddWithValue("@Informacao", entrada[2]);
                        cm.Parameters.AddWithValue("@Usuario", Csla.ApplicationContext.User.Identity.Name);
                        cm.Parameters.AddWithValue("@DataHora", DateTime.Now);
                        cm.ExecuteNonQuery();
                    }
                }
            }
            Limpar();
        }

        public void Limpar() { _entradas.Clear(); }
    }

    [Serializable]
    public abstract class HistoricoBusinessBase<T> : Csla.BusinessBase<T> where T : HistoricoBusinessBase<T>
    {
        [NonSerialized]
        private HistoricoAnotacoes _historico;

        private HistoricoAnotacoes Historico { get { return _historico ?? (_historico = new HistoricoAnotacoes()); } }

        /// <summary>Notes an entry of the object's history (operation, property, text), written on the next save.</summary>
        public void LogCustomInfo(OperationTypes operacao, string propriedade, string informacao)
        {
            Historico.Anotar(operacao.ToString(), propriedade, informacao);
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
            Historico.Gravar(CoreDatabase.PrincipalConnections, typeof(T), GetIdValue());
        }

        /// <summary>The object was deleted: writes the history entries noted for it.</summary>
        protected void NotifyDeleted()
        {
            NotifyUpdated();
        }

        /// <summary>The object's current state is the stored one: no history entry is left to write.</summary>
        protected void StoreFields()
        {
            Historico.Limpar();
        }
    }
}
