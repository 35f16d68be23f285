// Stand-in for PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<T> of the maker's Principal module: the
// attribute-driven business base (CoreLibrary.Business.OtmBusinessBase<T>) of the objects whose changes the Principal
// module keeps a history of. As in HistoricoBusinessBase<T>, LogCustomInfo notes an entry and Save writes the noted
// entries to Principal_Historicos; LogarHistoricoOperacaoCreate also notes the creation of a new object when saved.
using System;
using System.Collections.Generic;
using CoreLibrary;
using OtimizaCsla.HistoryLogging;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoOtmBusinessBase<T> : CoreLibrary.Business.OtmBusinessBase<T> where T : HistoricoOtmBusinessBase<T>
    {
        [NonSerialized]
        private List<string[]> _historico;

        /// <summary>Saving the new object notes its creation in its history.</summary>
        public bool LogarHistoricoOperacaoCreate { get; set; }

        /// <summary>Notes an entry of the object's history (operation, property, text), written on the next save.</summary>
        public void LogCustomInfo(OperationTypes operacao, string propriedade, string informacao)
        {
            Anotar(operacao.ToString(), propriedade, informacao);
        }

        private void Anotar(string operacao, string propriedade, string informacao)
        {
            if (_historico == null) _historico = new List<string[]>();
            _historico.Add(new[] { operacao, propriedade ?? string.Empty, informacao ?? string.Empty });
        }

        /// <summary>Saves the object, then writes the history entries noted for it.</summary>
        public override int Save()
        {
            var criacao = IsNew && !IsDeleted && LogarHistoricoOperacaoCreate;
            var linhas = base.Save();
            if (criacao) Anotar("Create", string.Empty, string.Empty);
            if (_historico == null || _historico.Count == 0) return linhas;
            using (var cn = new OtmSqlConnection(Connector.ConnectionString))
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
            _historico.Clear();
            return linhas;
        }
    }
}
