// Stand-in for PrincipalLibrary.Historicos.HistoricoOtmBusinessBase<T> of the maker's Principal module: the
// attribute-driven business base (CoreLibrary.Business.OtmBusinessBase<T>) of the objects whose changes the Principal
// module keeps a history of. As in HistoricoBusinessBase<T>, LogCustomInfo notes an entry and Save writes the noted
// entries to Principal_Historicos; LogarHistoricoOperacaoCreate also notes the creation of a new object when saved.
using System;
using CoreLibrary;
using OtimizaCsla.HistoryLogging;

namespace PrincipalLibrary.Historicos
{
    [Serializable]
    public abstract class HistoricoOtmBusinessBase<T> : CoreLibrary.Business.OtmBusinessBase<T> where T : HistoricoOtmBusinessBase<T>
    {
        [NonSerialized]
        private HistoricoAnotacoes _historico;

        private HistoricoAnotacoes Historico { get { return _historico ?? (_historico = new HistoricoAnotacoes()); } }

        /// <summary>Saving the new object notes its creation in its history.</summary>
        public bool LogarHistoricoOperacaoCreate { get; set; }

        /// <summary>Notes an entry of the object's history (operation, property, text), written on the next save.</summary>
        public void LogCustomInfo(OperationTypes operacao, string propriedade, string informacao)
        {
            Historico.Anotar(operacao.ToString(), propriedade, informacao);
        }

        /// <summary>Saves the object, then writes the history entries noted for it.</summary>
        public override int Save()
        {
            var criacao = IsNew && !IsDeleted && LogarHistoricoOperacaoCreate;
            var linhas = base.Save();
            if (criacao) Historico.Anotar("Create", string.Empty, string.Empty);
            Historico.Gravar(Connector.ConnectionString, typeof(T), GetIdValue());
            return linhas;
        }
    }
}
