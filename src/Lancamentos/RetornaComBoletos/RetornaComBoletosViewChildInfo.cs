/*
 * Represents one read-only row that joins a lancamento with its boleto data, loaded from a
 * SafeDataReader already positioned on that row. Get is the only entry point. It calls the private
 * constructor, which runs FetchObject to copy every named column into a field, and then
 * FetchChildren, which has no body. Dates are kept as SmartDate values and exposed both as
 * DateTime and as text or nullable forms. The boleto state is summarised by EntradaRejeitada and
 * BoletoGeradoEAtivo, which are computed from the Baixado, BaixaGerada, Pago and SituacaoCodigo
 * columns.
 */
using System;
using OtimizaCsla;
using Csla;
using Csla.Data;
using CoreLibrary;

namespace FinanceiroLibrary.Lancamentos.RetornaComBoletos
{
    [Serializable()]
    public class RetornaComBoletosViewChildInfo : ReadOnlyBase<RetornaComBoletosViewChildInfo>
    {
        private Guid _id = Guid.Empty;

        /// <summary>
        /// DataObjectField(true, false) marks Id as the primary key for data-binding tools and as
        /// not an identity column.
        /// </summary>
        [System.ComponentModel.DataObjectField (true, false)]
        public Guid Id
        {
            get { return _id; }
        }

        private int _sequenciaLancamento = 0;

        public int SequenciaLancamento
        {
            get { return _sequenciaLancamento; }
        }

        private Guid _contaControleId = Guid.Empty;

        public Guid ContaControleId
        {
            get { return _contaControleId; }
        }

        /// <summary>
        /// SmartDate(true) treats an empty date as DateTime.MinValue. Before loading, or when the
        /// column is null, Data therefore returns MinValue and DataString returns empty text.
        /// </summary>
        private SmartDate _data = new SmartDate(true);

        public DateTime Data
        {
            get { return _data.Date; }
        }

        /// <summary>
        /// Text form of Data, so an empty date shows as blank text instead of MinValue.
        /// </summary>
        public string DataString
        {
            get { return _data.Text; }
        }

        private Guid _documentoTipo = Guid.Empty;

        public Guid DocumentoTipo
        {
            get { return _documentoTipo; }
        }

        private string _documentoNumero = string.Empty;

        public string DocumentoNumero
        {
            get { return _documentoNumero; }
        }

        private string _notaFiscalNumero = string.Empty;

        public string NotaFiscalNumero
        {
            get { return _notaFiscalNumero; }
        }

        private string _descricao = string.Empty;

        public string Descricao
        {
            get { return _descricao; }
        }

        private string _referencia = string.Empty;

        public string Referencia
        {
            get { return _referencia; }
        }

        /// <summary>
        /// Gross value from the ValorBruto column. Valor and the adjustment columns below are read
        /// separately and never derived from one another here.
        /// </summary>
        private decimal _valorBruto = 0;

        public decimal ValorBruto
        {
            get { return _valorBruto; }
        }

        private decimal _valor = 0;

        public decimal Valor
        {
            get { return _valor; }
        }

        private bool _valorPrevisto = false;

        public bool ValorPrevisto
        {
            get { return _valorPrevisto; }
        }

        /// <summary>
        /// Read directly from the Saldo column; nothing in this class computes it.
        /// </summary>
        private decimal _saldo = 0;

        public decimal Saldo
        {
            get { return _saldo; }
        }

        private bool _verObservacoes = false;

        public bool VerObservacoes
        {
            get { return _verObservacoes; }
        }

        private Guid _planoContaId = Guid.Empty;

        public Guid PlanoContaId
        {
            get { return _planoContaId; }
        }
        private string _contaBancariaOrigemNome = string.Empty;

        public string ContaBancariaOrigemNome
        {
            get { return _contaBancariaOrigemNome; }
        }

        private string _contaBancariaDestinoNome = string.Empty;

        public string ContaBancariaDestinoNome
        {
            get { return _contaBancariaDestinoNome; }
        }

        private string _planoConta = string.Empty;

        public string PlanoConta
        {
            get { return _planoConta; }
        }

        private Guid _centroCustoId = Guid.Empty;

        public Guid CentroCustoId
        {
            get { return _centroCustoId; }
        }

        private string _centroCusto = string.Empty;

        public string CentroCusto
        {
            get { return _centroCusto; }
        }

        private Guid _contatoId = Guid.Empty;

        public Guid ContatoId
        {
            get { return _contatoId; }
        }

        private Guid _contratoId = Guid.Empty;

        public Guid ContratoId
        {
            get { return _contratoId; }
        }

        private SmartDate _entradaDataHora = new SmartDate(true);

        public DateTime EntradaDataHora
        {
            get { return _entradaDataHora.Date; }
        }

        /// <summary>
        /// Returns a nullable DateTime: null when the SmartDate text is empty, otherwise the date.
        /// The same rule applies to CompetenciaDataString, CobrancaProximoContatoDataString and
        /// EmailEnviadoDataHoraString.
        /// </summary>
        public DateTime? EntradaDataHoraString
        {
            get
            {
                if (string.IsNullOrEmpty(_entradaDataHora.Text))
                    return null;
                return _entradaDataHora.Date;
            }
        }


        private SmartDate _competenciaData = new SmartDate(true);

        public DateTime CompetenciaData
        {
            get { return _competenciaData.Date; }
        }

        /// <summary>
        /// Null for an empty competence date, so a caller can tell a missing date from MinValue,
        /// which CompetenciaData would return.
        /// </summary>
        public DateTime? CompetenciaDataString
        {
            get
            {
                if (string.IsNullOrEmpty(_competenciaData.Text))
                    return null;
                return _competenciaData.Date;
            }
        }

        private bool _verificado = false;

        public bool Verificado
        {
            get { return _verificado; }
        }

        private bool _confirmado = false;

        public bool Confirmado
        {
            get { return _confirmado; }
        }

        private bool _movimentacaoInterna = false;

        public bool MovimentacaoInterna
        {
            get { return _movimentacaoInterna; }
        }

        private Guid _contaCapitalOrigemId = Guid.Empty;

        public Guid ContaCapitalOrigemId
        {
            get { return _contaCapitalOrigemId; }
        }

        private Guid _contaCapitalDestinoId = Guid.Empty;

        public Guid ContaCapitalDestinoId
        {
            get { return _contaCapitalDestinoId; }
        }

        /// <summary>
        /// Held as a Guid and read with GetGuid; a null column yields Guid.Empty.
        /// </summary>
        private Guid _transferenciaNumero = Guid.Empty;

        public Guid TransferenciaNumero
        {
            get { return _transferenciaNumero; }
        }

        private string _banco = string.Empty;

        public string Banco
        {
            get { return _banco; }
        }

        private string _agencia = string.Empty;

        public string Agencia
        {
            get { return _agencia; }
        }

        private string _conta = string.Empty;

        public string Conta
        {
            get { return _conta; }
        }

        private string _chequeNumero = string.Empty;

        public string ChequeNumero
        {
            get { return _chequeNumero; }
        }

        private string _observacoes = string.Empty;

        public string Observacoes
        {
            get { return _observacoes; }
        }

        private decimal _adicionalCobranca = 0;

        public decimal AdicionalCobranca
        {
            get { return _adicionalCobranca; }
        }

        private SmartDate _cobrancaProximoContatoData = new SmartDate(true);

        public DateTime CobrancaProximoContatoData
        {
            get { return _cobrancaProximoContatoData.Date; }
        }

        public DateTime? CobrancaProximoContatoDataString
        {
            get
            {
                if (string.IsNullOrEmpty(_cobrancaProximoContatoData.Text))
                    return null;
                return _cobrancaProximoContatoData.Date;
            }
        }

        private string _cobrancaSituacao = string.Empty;

        public string CobrancaSituacao
        {
            get { return _cobrancaSituacao; }
        }

        /// <summary>
        /// Stored as a byte and read with GetByte, so the column value must fit from 0 to 255.
        /// </summary>
        private byte _numeroRenegociacoes = 0;

        public byte NumeroRenegociacoes
        {
            get { return _numeroRenegociacoes; }
        }

        private bool _emailEnviado = false;

        public bool EmailEnviado
        {
            get { return _emailEnviado; }
        }

        /// <summary>
        /// Starts empty through SmartDate(true), so EmailEnviadoDataHora returns MinValue until a
        /// date is loaded.
        /// </summary>
        private SmartDate _emailEnviadoDataHora = new SmartDate(true);

        public DateTime EmailEnviadoDataHora
        {
            get { return _emailEnviadoDataHora.Date; }
        }

        public DateTime? EmailEnviadoDataHoraString
        {
            get
            {
                if (string.IsNullOrEmpty(_emailEnviadoDataHora.Text))
                    return null;
                return _emailEnviadoDataHora.Date;
            }
        }

        private decimal _valorRetencoes = 0;

        public decimal ValorRetencoes
        {
            get { return _valorRetencoes; }
        }

        private decimal _valorDescontos = 0;

        public decimal ValorDescontos
        {
            get { return _valorDescontos; }
        }

        private decimal _valorMultaJuros = 0;

        public decimal ValorMultaJuros
        {
            get { return _valorMultaJuros; }
        }

        private Guid _contaControleDestinoId = Guid.Empty;

        public Guid ContaControleDestinoId
        {
            get { return _contaControleDestinoId; }
        }

        private string _contaControleNome = string.Empty;

        public string ContaControleNome
        {
            get { return _contaControleNome; }
        }

        private string _contratoNumero = string.Empty;

        public string ContratoNumero
        {
            get { return _contratoNumero; }
        }

        private string _contatoCpfCnpj = string.Empty;

        public string ContatoCpfCnpj
        {
            get { return _contatoCpfCnpj; }
        }

        private string _contatoNomeRazaoSocial = string.Empty;

        public string ContatoNomeRazaoSocial
        {
            get { return _contatoNomeRazaoSocial; }
        }

        private string _municipio = string.Empty;

        public string Municipio
        {
            get { return _municipio; }
        }

        private string _uf = string.Empty;

        public string UF
        {
            get { return _uf; }
        }

        private string _contaTipo = string.Empty;

        public string ContaTipo
        {
            get { return _contaTipo; }
        }

        private bool _excluido = false;

        public bool Excluido
        {
            get { return _excluido; }
        }

        private bool _descricaoPadrao = false;

        public bool DescricaoPadrao
        {
            get { return _descricaoPadrao; }
        }

        private string _numeroPedido = string.Empty;

        public string NumeroPedido
        {
            get { return _numeroPedido; }
        }

        private string _lancamentoTipo = string.Empty;

        public string LancamentoTipo
        {
            get { return _lancamentoTipo; }
        }

        private Guid _grupoGerencialId = Guid.Empty;

        public Guid GrupoGerencialId
        {
            get { return _grupoGerencialId; }
        }

        /// <summary>
        /// Loaded from the UnidadeOrganizacionalId column; the value is a Guid.
        /// </summary>
        private Guid _unidadeOrganizacional = Guid.Empty;

        public Guid UnidadeOrganizacional
        {
            get { return _unidadeOrganizacional; }
        }

        private string _nomeIdentificacaoRapida = string.Empty;

        public string NomeIdentificacaoRapida
        {
            get { return _nomeIdentificacaoRapida; }
        }

        private string _contatoNomeFantasia = string.Empty;

        public string ContatoNomeFantasia
        {
            get { return _contatoNomeFantasia; }
        }

        /// <summary>
        /// Guid.Empty when the row has no boleto value, because SafeDataReader turns a null column
        /// into the empty Guid.
        /// </summary>
        private Guid _boletoId = Guid.Empty;

        public Guid BoletoId
        {
            get { return _boletoId; }
        }

        /// <summary>
        /// This flag, BaixaGerada, Pago and the status code together decide BoletoGeradoEAtivo.
        /// </summary>
        private bool _baixado = false;

        public bool Baixado
        {
            get { return _baixado; }
        }

        private bool _baixaGerada = false;

        public bool BaixaGerada
        {
            get { return _baixaGerada; }
        }

        private bool _pago = false;

        public bool Pago
        {
            get { return _pago; }
        }

        /// <summary>
        /// Status code from the SituacaoCodigo column; EntradaRejeitada and, through it,
        /// BoletoGeradoEAtivo test its value.
        /// </summary>
        private int _situacaoCodigo = 0;

        public int SituacaoCodigo
        {
            get { return _situacaoCodigo; }
        }

        /// <summary>
        /// Returns the value of the business object identity.
        /// </summary>
        protected override object GetIdValue()
        {
            // Id is the value handed to the CSLA base as this object's identity.
            return _id;
        }

        /// <summary>
        /// Internal, so only code in this assembly creates instances. The reader must already be
        /// positioned on a row, because the constructor reads the columns at once without calling
        /// Read.
        /// </summary>
        internal static RetornaComBoletosViewChildInfo Get(SafeDataReader dr)
        {
            return new RetornaComBoletosViewChildInfo(dr);
        }


        /// <summary>
        /// Constructor called by the SelfLoad method to load the business object.
        /// </summary>
        /// <param name="dr">The datareader used to load the object.</param>
        private RetornaComBoletosViewChildInfo(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Populate the object with data from the database.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the object.
        /// </param>
        private void Fetch(SafeDataReader dr)
        {
            // Scalar fields are loaded first and then children; FetchChildren has no body, so only
            // FetchObject has any effect.
            FetchObject(dr);
            FetchChildren(dr);
        }

        /// <summary>
        /// Populates the business object's managed properties with data
        /// from the database.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the object
        /// </param>
        private void FetchObject(SafeDataReader dr)
        {
            try
            {
                // Columns are read by name, so their order in the query does not matter, but every
                // listed name must exist in the result. SafeDataReader turns database nulls into
                // an empty string, zero, false or Guid.Empty.
                _id = dr.GetGuid("Id");
                _sequenciaLancamento = dr.GetInt32("SequenciaLancamento");
                _contaControleId = dr.GetGuid("ContaControleId");
                // Each date reuses its own field's EmptyIsMin setting, which is true from the
                // initializer, so a null column becomes an empty SmartDate treated as MinValue;
                // loaded dates are marked DateTimeKind.Local.
                _data = dr.GetSmartDate("Data", _data.EmptyIsMin, DateTimeKind.Local);
                _documentoTipo = dr.GetGuid("DocumentoTipo");
                _documentoNumero = dr.GetString("DocumentoNumero");
                _notaFiscalNumero = dr.GetString("NotaFiscalNumero");
                _descricao = dr.GetString("Descricao");
                _referencia = dr.GetString("Referencia");
                _valorBruto = dr.GetDecimal("ValorBruto");
                _valor = dr.GetDecimal("Valor");
                _valorPrevisto = dr.GetBoolean("ValorPrevisto");
                _saldo = dr.GetDecimal("Saldo");
                _verObservacoes = dr.GetBoolean("VerObservacoes");
                _planoContaId = dr.GetGuid("PlanoContaId");
                _contaBancariaOrigemNome = dr.GetString("ContaBancariaOrigemNome");
                _contaBancariaDestinoNome = dr.GetString("ContaBancariaDestinoNome");
                _planoConta = dr.GetString("PlanoConta");
                _centroCustoId = dr.GetGuid("CentroCustoId");
                _centroCusto = dr.GetString("CentroCusto");
                _contatoId = dr.GetGuid("ContatoId");
                _contratoId = dr.GetGuid("ContratoId");
                _entradaDataHora = dr.GetSmartDate("EntradaDataHora", _entradaDataHora.EmptyIsMin, DateTimeKind.Local);
                _competenciaData = dr.GetSmartDate("CompetenciaData", _competenciaData.EmptyIsMin, DateTimeKind.Local);
                _verificado = dr.GetBoolean("Verificado");
                _confirmado = dr.GetBoolean("Confirmado");
                _movimentacaoInterna = dr.GetBoolean("MovimentacaoInterna");
                _contaCapitalOrigemId = dr.GetGuid("ContaCapitalOrigemId");
                _contaCapitalDestinoId = dr.GetGuid("ContaCapitalDestinoId");
                _transferenciaNumero = dr.GetGuid("TransferenciaNumero");
                _banco = dr.GetString("Banco");
                _agencia = dr.GetString("Agencia");
                _conta = dr.GetString("Conta");
                _chequeNumero = dr.GetString("ChequeNumero");
                _observacoes = dr.GetString("Observacoes");
                _adicionalCobranca = dr.GetDecimal("AdicionalCobranca");
                _cobrancaProximoContatoData = dr.GetSmartDate("CobrancaProximoContatoData", _cobrancaProximoContatoData.EmptyIsMin, DateTimeKind.Local);
                _cobrancaSituacao = dr.GetString("CobrancaSituacao");
                // A value outside the byte range fails here and is rethrown below as
                // DataReaderException.
                _numeroRenegociacoes = dr.GetByte("NumeroRenegociacoes");
                _emailEnviado = dr.GetBoolean("EmailEnviado");
                _emailEnviadoDataHora = dr.GetSmartDate("EmailEnviadoDataHora", _emailEnviadoDataHora.EmptyIsMin, DateTimeKind.Local);
                _valorRetencoes = dr.GetDecimal("ValorRetencoes");
                _valorDescontos = dr.GetDecimal("ValorDescontos");
                _valorMultaJuros = dr.GetDecimal("ValorMultaJuros");
                _contaControleDestinoId = dr.GetGuid("ContaControleDestinoId");
                _contaControleNome = dr.GetString("ContaControleNome");
                _contratoNumero = dr.GetString("ContratoNumero");
                _contatoCpfCnpj = dr.GetString("ContatoCpfCnpj");
                _contatoNomeRazaoSocial = dr.GetString("ContatoNomeRazaoSocial");
                _municipio = dr.GetString("Municipio");
                _uf = dr.GetString("UF");
                _contaTipo = dr.GetString("ContaTipo");
                _excluido = dr.GetBoolean("Excluido");
                _descricaoPadrao = dr.GetBoolean("DescricaoPadrao");
                _numeroPedido = dr.GetString("NumeroPedido");
                _lancamentoTipo = dr.GetString("LancamentoTipo");
                _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                // The column name carries an Id suffix that the field does not.
                _unidadeOrganizacional = dr.GetGuid("UnidadeOrganizacionalId");
                _nomeIdentificacaoRapida = dr.GetString("NomeIdentificacaoRapida");
                _contatoNomeFantasia = dr.GetString("ContatoNomeFantasia");
                _boletoId = dr.GetGuid("BoletoId");
                _baixado = dr.GetBoolean("Baixado");
                _baixaGerada = dr.GetBoolean("BaixaGerada");
                _pago = dr.GetBoolean("Pago");
                // SituacaoCodigo is read last; the boleto-state properties depend on it together
                // with the three flags above it.
                _situacaoCodigo = dr.GetInt32("SituacaoCodigo");
            }
            catch (Exception ex)
            {
                // A failure on any column, such as a missing name or a type mismatch, is rethrown
                // as DataReaderException wrapping the original. Because the constructor throws, no
                // partly filled object is returned.
                throw new DataReaderException(ex);
            }
        }

        /// <summary>
        /// Populates the child objects from the data
        /// provided by the datareader.
        /// </summary>
        /// <param name="dr">
        /// The datareader that contains the data used to populate the child objects.
        /// </param>
        private void FetchChildren(SafeDataReader dr)
        {
            // Ainda não possui childRdo.
        }

        /// <summary>
        /// Retorna verdadeiro se o título foi rejeitado pelo banco.
        /// </summary>
        public bool EntradaRejeitada
        {
            // Only SituacaoCodigo 3 counts as rejected; any other code, including the default 0,
            // gives false.
            get { return _situacaoCodigo == 3; }
        }

        /// <summary>
        /// Retorna se o registro retorno está ativo, ou seja, 
        /// o boleto de cobrança existe, não foi baixado, recebido e nem rejeitado.
        /// </summary>
        public bool BoletoGeradoEAtivo()
        {
            // True only when all four conditions are clear: no baixa generated, not baixado, not
            // paid and not rejected. Example: all three flags false with SituacaoCodigo 3 gives
            // false because of the rejection, while the same flags with code 0 give true.
            return !BaixaGerada && !Baixado && !Pago && !EntradaRejeitada;
        }
    }
}
