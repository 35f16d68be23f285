/*
 * Represents one read-only row of the medições report, holding service, client, quantity, value,
 * period and account data for a medição, and uses CoreDatabase.Principal as its connector. Setting
 * LancamentoReferencia triggers VerificaMedicaoPaga, which sets the MedicaoPaga text and in some
 * cases loads the medição's lançamentos to do so. The static helpers turn a list of rows into a
 * DataSet and can write that DataSet's XML schema to a file.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using CoreLibrary.Serialization;
using System.Data;
using FinanceiroLibrary.ItensServicosVinculados;
using FinanceiroLibrary.Contas;
using System.ComponentModel;
using FinanceiroLibrary.Lancamentos;

namespace FinanceiroLibrary.Medicoes
{
    [Serializable]
    [View("Servicos_RelatorioMedicoes_View")]
    public class RelatorioMedicoesInfo : OtmReadOnlyBase<RelatorioMedicoesInfo>
    {
        #region Constructors
        protected RelatorioMedicoesInfo()
        { /* nothing */ }
        #endregion

        /// <summary>
        /// Returns CoreDatabase.Principal as the connection this read-only type uses.
        /// </summary>
        public override CoreLibrary.Connector.OtmSqlConnector GetConnector()
        {
            return CoreLibrary.CoreDatabase.Principal;
        }

        #region Attributes & Properties
        public Guid Id { get; private set; }
        public Guid MedicaoId { get; private set; }
        public Guid ServicoId { get; private set; } = Guid.Empty;
        [DisplayName("Serviço")]
        public string ServicoNome { get; private set; } = string.Empty;
        [DisplayName("Vínculo")]
        public string ServicoVinculo { get; private set; } = string.Empty;
        [DisplayName("CPF/CNPJ")]
        public string CPF_CNPJ { get; private set; } = string.Empty;
        [DisplayName("Razão Social")]
        public string Nome_RazaoSocial { get; private set; } = string.Empty;
        public int Quantidade { get; private set; } = 0;
        public int QuantidadeDesconto { get; private set; } = 0;
        /// <summary>
        /// Counts billed units: a unit named "SRV" counts as zero, and any other unit gives
        /// quantity minus discounted quantity, for example 10 - 3 = 7.
        /// </summary>
        [IgnoreAttribute]
        public int UnidadesCobradas
        {
            get
            {
                if (UnidadeNome == "SRV") return 0;
                else
                    return Quantidade - QuantidadeDesconto;
            }
        }
        public decimal ValorTotal { get; private set; } = 0;
        [DisplayName("Valor Unitário")]
        public decimal ValorUnitario { get; private set; } = 0;
        public string ContaTipo { get; private set; } = string.Empty;
        public bool ServicoDesconto { get; private set; }
        public string PlanoContaTipo { get; private set; } = string.Empty;
        [DisplayName("Competência Inicial")]
        public DateTime CompetenciaDataInicial { get; private set; }
        [DisplayName("Competência Final")]
        public DateTime CompetenciaDataFinal { get; private set; }
        [DisplayName("Vencimento")]
        public DateTime VencimentoData { get; private set; }
        public Guid CentroCustoId { get; private set; }
        public string CentroCustoNome { get; private set; }
        public Guid PlanoContaId { get; private set; }
        public string PlanoContaNome { get; private set; }
        [DisplayName("Número Medição")]
        public long MedicaoNumero { get; private set; }
        public string UnidadeNome { get; private set; }
        public string UF { get; private set; }
        public string Municipio { get; private set; }
        /// <summary>
        /// The value is stored as raw text and returned as the name of the enum value that
        /// ApuracaoListValue.GetEnum maps it to, so reading back does not return the text that was
        /// set; Status below works the same way.
        /// </summary>
        [DisplayName("Tipo de Apuração")]
        public string TipoApuracao
        {
            get { return ApuracaoListValue.GetEnum(_tipoApuracao).ToString(); }
            set { _tipoApuracao = value; }
        }
        public string Status
        {
            get { return StatusMedicaoListValue.GetEnum(_status).ToString(); }
            set { _status = value; }
        }
        public string LancamentoReferencia
        {
            get { return _lancamentoReferencia; }
            // Each assignment recomputes MedicaoPaga at once, reading MedicaoId and ContaTipo as
            // they stand, so those must already hold this row's values when this setter runs.
            private set
            {
                _lancamentoReferencia = value;
                VerificaMedicaoPaga();
            }
        }
        /// <summary>
        /// The result is "Sim" when ContaTipo maps to Capital and "Não" otherwise. The exception is
        /// a reference containing "Parcela" with more than one lançamento returned for MedicaoId:
        /// then the result is "Parcelado" if any of them has a control account type other than
        /// Capital, else "Sim". For example, three lançamentos with one non-Capital give
        /// "Parcelado".
        /// </summary>
        public void VerificaMedicaoPaga()
        {
            if (!string.IsNullOrEmpty(LancamentoReferencia))
            {
                if (LancamentoReferencia.Contains("Parcela"))
                {
                    List<Lancamento> lancamentos;
                    // The lookup runs only for references containing "Parcela", so only those rows
                    // issue this query.
                    Lancamento.GetByMedicao(MedicaoId, out lancamentos, true);
                    bool IsMedicaoPagaParcelada = false;
                    if (lancamentos != null && lancamentos.Count > 1)
                    {
                        foreach (var itemLancamento in lancamentos)
                        {
                            if (itemLancamento.ContaControleTipo != ContaTipoEnum.Capital)
                            {
                                IsMedicaoPagaParcelada = true;
                            }
                        }
                        if (IsMedicaoPagaParcelada)
                            this._medicaoPaga = "Parcelado";
                        else
                            this._medicaoPaga = "Sim";
                    }
                    else
                    {
                        // With zero or one lançamento, or none returned, the result falls back to
                        // the plain ContaTipo rule.
                        this._medicaoPaga = (ContaTipoListValue.GetEnum(this.ContaTipo) == ContaTipoEnum.Capital) ? "Sim" : "Não";
                    }
                }
                else
                {
                    this._medicaoPaga = (ContaTipoListValue.GetEnum(this.ContaTipo) == ContaTipoEnum.Capital) ? "Sim" : "Não";
                }
            }
            else
            {
                this._medicaoPaga = (ContaTipoListValue.GetEnum(this.ContaTipo) == ContaTipoEnum.Capital) ? "Sim" : "Não";
            }
        }
        [IgnoreAttribute]
        public string MedicaoPaga { get { return this._medicaoPaga; } }

        private string _tipoApuracao = string.Empty;
        private string _status = string.Empty;
        private string _lancamentoReferencia = string.Empty;
        /// <summary>
        /// Stays "Não" until VerificaMedicaoPaga runs.
        /// </summary>
        private string _medicaoPaga = "Não";
        #endregion

        protected override object GetIdValue()
        {
            return Id;
        }

        #region Serialization
        /// <summary>
        /// ObjectAdapter fills a table named "RelatorioMedicaoItens" inside a DataSet named
        /// "MedicoesInfoDataSet" from the list.
        /// </summary>
        public static DataSet GetDataSetRepresentation(List<RelatorioMedicoesInfo> list)
        {
            ObjectAdapter objectAdapter = new ObjectAdapter();
            DataSet dataSet = new DataSet("MedicoesInfoDataSet");
            objectAdapter.Fill(dataSet, "RelatorioMedicaoItens", list);
            return dataSet;
        }

        /// <summary>
        /// Writes only the schema of the built DataSet to fileName, but returns the DataSet with
        /// its filled rows.
        /// </summary>
        public static DataSet SaveXmlSchema(string fileName, List<RelatorioMedicoesInfo> list)
        {
            DataSet dataSet = GetDataSetRepresentation(list);
            dataSet.WriteXmlSchema(fileName);
            return dataSet;
        }
        #endregion
    }
}
