/*
 * Holds search criteria for payment-return entries as a CSLA business object and turns them into
 * one filter expression string. Each criterion is a field with a change-tracking setter. A Guid
 * criterion counts as unset when it is Guid.Empty. A text criterion counts as unset when it is
 * empty, and the setters turn null into an empty string. GetFilter checks the fields in a fixed
 * order and appends a clause ending in " AND " for each one that is set. It adds a parenthesized
 * OR group for GenericFilter last, trims the trailing joiner and stores the result in Filter,
 * which stays empty until GetFilter first runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Csla;
using System.Text;

using OtimizaCsla;

namespace FinanceiroLibrary.Lancamentos.RetornaPagamentos {
  #region Business Class
  /// <summary>
  /// Lancamento object.
  /// </summary>
  [Serializable()]
  public class RetornaPagamentoPesquisa : BusinessBase<RetornaPagamentoPesquisa>, OtimizaCsla.ISearchBase {
    #region Factory Methods

    /// <summary>
    /// Private, so callers must go through New to get an instance.
    /// </summary>
    private RetornaPagamentoPesquisa() {
      /* require use of factory methods */
    }
    /// <summary>
    /// Returns a fresh instance with every criterion unset: all Guid fields are Guid.Empty and all
    /// string fields are empty. Calling GetFilter on it right away therefore yields an empty
    /// string.
    /// </summary>
    public static RetornaPagamentoPesquisa New() {
      return new RetornaPagamentoPesquisa();
    }

    #endregion

    #region Properties


    /// <summary>
    /// Result of the latest GetFilter call. There is no setter, so this changes only when GetFilter
    /// runs. After criteria change it keeps the older text until GetFilter is called again.
    /// </summary>
    string _filter = String.Empty;
    public String Filter {
      get { return this._filter; }
    }

    /// <summary>
    /// Exact-match criterion on the Id column. Guid.Empty means no Id clause is written.
    /// </summary>
    Guid _id = Guid.Empty;
    /// <summary>
    /// Marks Id as a primary-key field that is not an identity column, for data sources and
    /// designers that read DataObjectField.
    /// </summary>
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id {
      get { return this._id; }
      // Assigns and calls PropertyHasChanged only when the value really differs. Setting the same
      // Guid again leaves the object's change state as it was. Every property below repeats this
      // pattern.
      set {
        if (!this._id.Equals(value)) {
          this._id = value;
          PropertyHasChanged("Id");
        }
      }
    }

    /// <summary>
    /// Adds a ContaControleId equality clause whenever it is not Guid.Empty.
    /// </summary>
    Guid _contaControleId = Guid.Empty;
    public Guid ContaControleId {
      get { return _contaControleId; }
      set {
        if (!this._contaControleId.Equals(value)) {
          this._contaControleId = value;
          PropertyHasChanged("ContaControleId");
        }
      }
    }

    /// <summary>
    /// Lower bound on the Data column, kept as text. GetFilter parses it, and text that does not
    /// parse as a date is dropped without error.
    /// </summary>
    String _dataDe = String.Empty;
    public String DataDe {
      get { return this._dataDe; }
      set {
        // Turning null into an empty string keeps the field non-null, so the Equals call on the
        // next line cannot fail. It also lets GetFilter treat null and empty the same way.
        if (value == null) value = String.Empty;
        if (!this._dataDe.Equals(value)) {
          this._dataDe = value;
          PropertyHasChanged("DataDe");
        }
      }
    }

    /// <summary>
    /// Upper bound on Data that includes the whole named day, because GetFilter adds one day and
    /// compares with "&lt;".
    /// </summary>
    String _dataAte = String.Empty;
    public String DataAte {
      get { return this._dataAte; }
      set {
        if (value == null) value = String.Empty;
        if (!this._dataAte.Equals(value)) {
          this._dataAte = value;
          PropertyHasChanged("DataAte");
        }
      }
    }

    /// <summary>
    /// Exact-match text criterion. GetFilter compares it with "=" after doubling single quotes, and
    /// it does not pass through FilterParser.Parse like most text criteria.
    /// </summary>
    String _documentoTipo = String.Empty;
    public String DocumentoTipo {
      get { return this._documentoTipo; }
      set {
        if (value == null) value = String.Empty;
        if (!this._documentoTipo.Equals(value)) {
          this._documentoTipo = value;
          PropertyHasChanged("DocumentoTipo");
        }
      }
    }

    /// <summary>
    /// Matched anywhere inside DocumentoNumero, because GetFilter puts % on both sides of the
    /// parsed value.
    /// </summary>
    String _documentoNumero = String.Empty;
    public String DocumentoNumero {
      get { return this._documentoNumero; }
      set {
        if (value == null) value = String.Empty;
        if (!this._documentoNumero.Equals(value)) {
          this._documentoNumero = value;
          PropertyHasChanged("DocumentoNumero");
        }
      }
    }

    /// <summary>
    /// Contains-match on NotaFiscalNumero, with % on both sides like DocumentoNumero.
    /// </summary>
    String _notaFiscalNumero = String.Empty;
    public String NotaFiscalNumero {
      get { return this._notaFiscalNumero; }
      set {
        if (value == null) value = String.Empty;
        if (!this._notaFiscalNumero.Equals(value)) {
          this._notaFiscalNumero = value;
          PropertyHasChanged("NotaFiscalNumero");
        }
      }
    }

    /// <summary>
    /// Contains-match on Descricao.
    /// </summary>
    String _descricao = String.Empty;
    public String Descricao {
      get { return this._descricao; }
      set {
        if (value == null) value = String.Empty;
        if (!this._descricao.Equals(value)) {
          this._descricao = value;
          PropertyHasChanged("Descricao");
        }
      }
    }

    /// <summary>
    /// Contains-match on Referencia.
    /// </summary>
    String _referencia = String.Empty;
    public String Referencia {
      get { return this._referencia; }
      set {
        if (value == null) value = String.Empty;
        if (!this._referencia.Equals(value)) {
          this._referencia = value;
          PropertyHasChanged("Referencia");
        }
      }
    }

    /// <summary>
    /// Text, not a number. GetFilter compares it with LIKE and adds no % wildcards, so the match
    /// depends only on the pattern FilterParser.Parse returns.
    /// </summary>
    String _valorBruto = String.Empty;
    public String ValorBruto {
      get { return this._valorBruto; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valorBruto.Equals(value)) {
          this._valorBruto = value;
          PropertyHasChanged("ValorBruto");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards, the same as ValorBruto.
    /// </summary>
    String _valor = String.Empty;
    public String Valor {
      get { return this._valor; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valor.Equals(value)) {
          this._valor = value;
          PropertyHasChanged("Valor");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _valorPrevisto = String.Empty;
    public String ValorPrevisto {
      get { return this._valorPrevisto; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valorPrevisto.Equals(value)) {
          this._valorPrevisto = value;
          PropertyHasChanged("ValorPrevisto");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _saldo = String.Empty;
    public String Saldo {
      get { return this._saldo; }
      set {
        if (value == null) value = String.Empty;
        if (!this._saldo.Equals(value)) {
          this._saldo = value;
          PropertyHasChanged("Saldo");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _verObservacoes = String.Empty;
    public String VerObservacoes {
      get { return this._verObservacoes; }
      set {
        if (value == null) value = String.Empty;
        if (!this._verObservacoes.Equals(value)) {
          this._verObservacoes = value;
          PropertyHasChanged("VerObservacoes");
        }
      }
    }

    /// <summary>
    /// Equality clause on PlanoContaId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _planoContaId = Guid.Empty;
    public Guid PlanoContaId {
      get { return this._planoContaId; }
      set {
        if (!this._planoContaId.Equals(value)) {
          this._planoContaId = value;
          PropertyHasChanged("PlanoContaId");
        }
      }
    }

    /// <summary>
    /// Equality clause on CentroCustoId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _centroCustoId = Guid.Empty;
    public Guid CentroCustoId {
      get { return this._centroCustoId; }
      set {
        if (!this._centroCustoId.Equals(value)) {
          this._centroCustoId = value;
          PropertyHasChanged("CentroCustoId");
        }
      }
    }

    /// <summary>
    /// Equality clause on ContatoId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _contatoId = Guid.Empty;
    public Guid ContatoId {
      get { return this._contatoId; }
      set {
        if (!this._contatoId.Equals(value)) {
          this._contatoId = value;
          PropertyHasChanged("ContatoId");
        }
      }
    }

    /// <summary>
    /// Equality clause on ContratoId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _contratoId = Guid.Empty;
    public Guid ContratoId {
      get { return this._contratoId; }
      set {
        if (!this._contratoId.Equals(value)) {
          this._contratoId = value;
          PropertyHasChanged("ContratoId");
        }
      }
    }

    /// <summary>
    /// Lower bound on EntradaDataHora. It follows the same parse-or-drop rule as DataDe.
    /// </summary>
    String _entradaDataHoraDe = String.Empty;
    public String EntradaDataHoraDe {
      get { return this._entradaDataHoraDe; }
      set {
        if (value == null) value = String.Empty;
        if (!this._entradaDataHoraDe.Equals(value)) {
          this._entradaDataHoraDe = value;
          PropertyHasChanged("EntradaDataHoraDe");
        }
      }
    }

    /// <summary>
    /// Upper bound on EntradaDataHora. GetFilter moves it forward a day and compares with "&lt;".
    /// </summary>
    String _entradaDataHoraAte = String.Empty;
    public String EntradaDataHoraAte {
      get { return this._entradaDataHoraAte; }
      set {
        if (value == null) value = String.Empty;
        if (!this._entradaDataHoraAte.Equals(value)) {
          this._entradaDataHoraAte = value;
          PropertyHasChanged("EntradaDataHoraAte");
        }
      }
    }

    /// <summary>
    /// Lower bound on CompetenciaData.
    /// </summary>
    String _competenciaDataDe = String.Empty;
    public String CompetenciaDataDe {
      get { return this._competenciaDataDe; }
      set {
        if (value == null) value = String.Empty;
        if (!this._competenciaDataDe.Equals(value)) {
          this._competenciaDataDe = value;
          PropertyHasChanged("CompetenciaDataDe");
        }
      }
    }

    /// <summary>
    /// Upper bound on CompetenciaData, handled with the same add-one-day rule.
    /// </summary>
    String _competenciaDataAte = String.Empty;
    public String CompetenciaDataAte {
      get { return this._competenciaDataAte; }
      set {
        if (value == null) value = String.Empty;
        if (!this._competenciaDataAte.Equals(value)) {
          this._competenciaDataAte = value;
          PropertyHasChanged("CompetenciaDataAte");
        }
      }
    }

    /// <summary>
    /// A string rather than a bool. An empty value means no clause at all, not a match on a false
    /// value. A non-empty value is compared with LIKE and no added wildcards.
    /// </summary>
    String _verificado = String.Empty;
    public String Verificado {
      get { return this._verificado; }
      set {
        if (value == null) value = String.Empty;
        if (!this._verificado.Equals(value)) {
          this._verificado = value;
          PropertyHasChanged("Verificado");
        }
      }
    }

    /// <summary>
    /// Matched like Verificado: LIKE without added wildcards.
    /// </summary>
    String _confirmado = String.Empty;
    public String Confirmado {
      get { return this._confirmado; }
      set {
        if (value == null) value = String.Empty;
        if (!this._confirmado.Equals(value)) {
          this._confirmado = value;
          PropertyHasChanged("Confirmado");
        }
      }
    }

    /// <summary>
    /// Matched like Verificado: LIKE without added wildcards.
    /// </summary>
    String _movimentacaoInterna = String.Empty;
    public String MovimentacaoInterna {
      get { return this._movimentacaoInterna; }
      set {
        if (value == null) value = String.Empty;
        if (!this._movimentacaoInterna.Equals(value)) {
          this._movimentacaoInterna = value;
          PropertyHasChanged("MovimentacaoInterna");
        }
      }
    }

    /// <summary>
    /// Equality clause on ContaCapitalOrigemId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _contaCapitalOrigemId = Guid.Empty;
    public Guid ContaCapitalOrigemId {
      get { return this._contaCapitalOrigemId; }
      set {
        if (!this._contaCapitalOrigemId.Equals(value)) {
          this._contaCapitalOrigemId = value;
          PropertyHasChanged("ContaCapitalOrigemId");
        }
      }
    }

    /// <summary>
    /// Equality clause on ContaCapitalDestinoId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _contaCapitalDestinoId = Guid.Empty;
    public Guid ContaCapitalDestinoId {
      get { return this._contaCapitalDestinoId; }
      set {
        if (!this._contaCapitalDestinoId.Equals(value)) {
          this._contaCapitalDestinoId = value;
          PropertyHasChanged("ContaCapitalDestinoId");
        }
      }
    }

    /// <summary>
    /// Uses an exact "=" match with doubled quotes in its own clause. Inside the GenericFilter
    /// group it is compared with LIKE instead.
    /// </summary>
    String _transferenciaNumero = String.Empty;
    public String TransferenciaNumero {
      get { return this._transferenciaNumero; }
      set {
        if (value == null) value = String.Empty;
        if (!this._transferenciaNumero.Equals(value)) {
          this._transferenciaNumero = value;
          PropertyHasChanged("TransferenciaNumero");
        }
      }
    }

    /// <summary>
    /// Contains-match on Banco.
    /// </summary>
    String _banco = String.Empty;
    public String Banco {
      get { return this._banco; }
      set {
        if (value == null) value = String.Empty;
        if (!this._banco.Equals(value)) {
          this._banco = value;
          PropertyHasChanged("Banco");
        }
      }
    }

    /// <summary>
    /// Contains-match on Agencia.
    /// </summary>
    String _agencia = String.Empty;
    public String Agencia {
      get { return this._agencia; }
      set {
        if (value == null) value = String.Empty;
        if (!this._agencia.Equals(value)) {
          this._agencia = value;
          PropertyHasChanged("Agencia");
        }
      }
    }

    /// <summary>
    /// Contains-match on Conta.
    /// </summary>
    String _conta = String.Empty;
    public String Conta {
      get { return this._conta; }
      set {
        if (value == null) value = String.Empty;
        if (!this._conta.Equals(value)) {
          this._conta = value;
          PropertyHasChanged("Conta");
        }
      }
    }

    /// <summary>
    /// Contains-match on ChequeNumero.
    /// </summary>
    String _chequeNumero = String.Empty;
    public String ChequeNumero {
      get { return this._chequeNumero; }
      set {
        if (value == null) value = String.Empty;
        if (!this._chequeNumero.Equals(value)) {
          this._chequeNumero = value;
          PropertyHasChanged("ChequeNumero");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards, unlike Descricao.
    /// </summary>
    String _observacoes = String.Empty;
    public String Observacoes {
      get { return this._observacoes; }
      set {
        if (value == null) value = String.Empty;
        if (!this._observacoes.Equals(value)) {
          this._observacoes = value;
          PropertyHasChanged("Observacoes");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _adicionalCobranca = String.Empty;
    public String AdicionalCobranca {
      get { return this._adicionalCobranca; }
      set {
        if (value == null) value = String.Empty;
        if (!this._adicionalCobranca.Equals(value)) {
          this._adicionalCobranca = value;
          PropertyHasChanged("AdicionalCobranca");
        }
      }
    }

    /// <summary>
    /// Lower bound on CobrancaProximoContatoData.
    /// </summary>
    String _cobrancaProximoContatoDataDe = String.Empty;
    public String CobrancaProximoContatoDataDe {
      get { return this._cobrancaProximoContatoDataDe; }
      set {
        if (value == null) value = String.Empty;
        if (!this._cobrancaProximoContatoDataDe.Equals(value)) {
          this._cobrancaProximoContatoDataDe = value;
          PropertyHasChanged("CobrancaProximoContatoDataDe");
        }
      }
    }

    /// <summary>
    /// Upper bound on CobrancaProximoContatoData that includes the whole day, through the
    /// add-one-day rule.
    /// </summary>
    String _cobrancaProximoContatoDataAte = String.Empty;
    public String CobrancaProximoContatoDataAte {
      get { return this._cobrancaProximoContatoDataAte; }
      set {
        if (value == null) value = String.Empty;
        if (!this._cobrancaProximoContatoDataAte.Equals(value)) {
          this._cobrancaProximoContatoDataAte = value;
          PropertyHasChanged("CobrancaProximoContatoDataAte");
        }
      }
    }

    /// <summary>
    /// Contains-match on CobrancaSituacao.
    /// </summary>
    String _cobrancaSituacao = String.Empty;
    public String CobrancaSituacao {
      get { return this._cobrancaSituacao; }
      set {
        if (value == null) value = String.Empty;
        if (!this._cobrancaSituacao.Equals(value)) {
          this._cobrancaSituacao = value;
          PropertyHasChanged("CobrancaSituacao");
        }
      }
    }

    /// <summary>
    /// Kept as text, so GetFilter compares it with LIKE rather than numerically.
    /// </summary>
    String _numeroRenegociacoes = String.Empty;
    public String NumeroRenegociacoes {
      get { return this._numeroRenegociacoes; }
      set {
        if (value == null) value = String.Empty;
        if (!this._numeroRenegociacoes.Equals(value)) {
          this._numeroRenegociacoes = value;
          PropertyHasChanged("NumeroRenegociacoes");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _emailEnviado = String.Empty;
    public String EmailEnviado {
      get { return this._emailEnviado; }
      set {
        if (value == null) value = String.Empty;
        if (!this._emailEnviado.Equals(value)) {
          this._emailEnviado = value;
          PropertyHasChanged("EmailEnviado");
        }
      }
    }

    /// <summary>
    /// Lower bound on EmailEnviadoDataHora.
    /// </summary>
    String _emailEnviadoDataHoraDe = String.Empty;
    public String EmailEnviadoDataHoraDe {
      get { return this._emailEnviadoDataHoraDe; }
      set {
        if (value == null) value = String.Empty;
        if (!this._emailEnviadoDataHoraDe.Equals(value)) {
          this._emailEnviadoDataHoraDe = value;
          PropertyHasChanged("EmailEnviadoDataHoraDe");
        }
      }
    }

    /// <summary>
    /// Upper bound on EmailEnviadoDataHora, moved forward one day before the "&lt;" comparison.
    /// </summary>
    String _emailEnviadoDataHoraAte = String.Empty;
    public String EmailEnviadoDataHoraAte {
      get { return this._emailEnviadoDataHoraAte; }
      set {
        if (value == null) value = String.Empty;
        if (!this._emailEnviadoDataHoraAte.Equals(value)) {
          this._emailEnviadoDataHoraAte = value;
          PropertyHasChanged("EmailEnviadoDataHoraAte");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _valorRetencoes = String.Empty;
    public String ValorRetencoes {
      get { return this._valorRetencoes; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valorRetencoes.Equals(value)) {
          this._valorRetencoes = value;
          PropertyHasChanged("ValorRetencoes");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _valorDescontos = String.Empty;
    public String ValorDescontos {
      get { return this._valorDescontos; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valorDescontos.Equals(value)) {
          this._valorDescontos = value;
          PropertyHasChanged("ValorDescontos");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _valorMultaJuros = String.Empty;
    public String ValorMultaJuros {
      get { return this._valorMultaJuros; }
      set {
        if (value == null) value = String.Empty;
        if (!this._valorMultaJuros.Equals(value)) {
          this._valorMultaJuros = value;
          PropertyHasChanged("ValorMultaJuros");
        }
      }
    }

    /// <summary>
    /// Equality clause on ContaControleDestinoId, written after the money criteria.
    /// </summary>
    Guid _contaControleDestinoId = Guid.Empty;
    public Guid ContaControleDestinoId {
      get { return this._contaControleDestinoId; }
      set {
        if (!this._contaControleDestinoId.Equals(value)) {
          this._contaControleDestinoId = value;
          PropertyHasChanged("ContaControleDestinoId");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards. An empty value adds no clause on Excluido.
    /// </summary>
    String _excluido = String.Empty;
    public String Excluido {
      get { return this._excluido; }
      set {
        if (value == null) value = String.Empty;
        if (!this._excluido.Equals(value)) {
          this._excluido = value;
          PropertyHasChanged("Excluido");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _lancamentoTipo = String.Empty;
    public String LancamentoTipo {
      get { return this._lancamentoTipo; }
      set {
        if (value == null) value = String.Empty;
        if (!this._lancamentoTipo.Equals(value)) {
          this._lancamentoTipo = value;
          PropertyHasChanged("LancamentoTipo");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards.
    /// </summary>
    String _descricaoPadrao = String.Empty;
    public String DescricaoPadrao {
      get { return this._descricaoPadrao; }
      set {
        if (value == null) value = String.Empty;
        if (!this._descricaoPadrao.Equals(value)) {
          this._descricaoPadrao = value;
          PropertyHasChanged("DescricaoPadrao");
        }
      }
    }

    /// <summary>
    /// Contains-match on NumeroPedido.
    /// </summary>
    String _numeroPedido = String.Empty;
    public String NumeroPedido {
      get { return this._numeroPedido; }
      set {
        if (value == null) value = String.Empty;
        if (!this._numeroPedido.Equals(value)) {
          this._numeroPedido = value;
          PropertyHasChanged("NumeroPedido");
        }
      }
    }

    /// <summary>
    /// Equality clause on UnidadeOrganizacionalId. Like Id, it carries the primary-key
    /// DataObjectField marking.
    /// </summary>
    Guid _unidadeOrganizacionalId = Guid.Empty;
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid UnidadeOrganizacionalId {
      get { return this._unidadeOrganizacionalId; }
      set {
        if (!this._unidadeOrganizacionalId.Equals(value)) {
          this._unidadeOrganizacionalId = value;
          PropertyHasChanged("UnidadeOrganizacionalId");
        }
      }
    }

    /// <summary>
    /// Equality clause on GrupoGerencialId, skipped when the value is Guid.Empty.
    /// </summary>
    Guid _grupoGerencialId = Guid.Empty;
    public Guid GrupoGerencialId {
      get { return this._grupoGerencialId; }
      set {
        if (!this._grupoGerencialId.Equals(value)) {
          this._grupoGerencialId = value;
          PropertyHasChanged("GrupoGerencialId");
        }
      }
    }

    /// <summary>
    /// Compared with LIKE without added wildcards. This is the last individual criterion written
    /// before the generic group.
    /// </summary>
    String _sequenciaLancamento = String.Empty;
    public String SequenciaLancamento {
      get { return this._sequenciaLancamento; }
      set {
        if (value == null) value = String.Empty;
        if (!this._sequenciaLancamento.Equals(value)) {
          this._sequenciaLancamento = value;
          PropertyHasChanged("SequenciaLancamento");
        }
      }
    }

    /// <summary>
    /// One search text tried against many text columns at once, joined with OR. No Guid or date
    /// column is part of that group.
    /// </summary>
    String _genericFilter = String.Empty;
    public String GenericFilter {
      get { return this._genericFilter; }
      set {
        if (value == null) value = String.Empty;
        if (!this._genericFilter.Equals(value)) {
          this._genericFilter = value;
          PropertyHasChanged("GenericFilter");
        }
      }
    }
    #endregion

    /// <summary>
    /// Builds the filter from the current criteria, stores it in Filter and returns it. Each set
    /// criterion adds a clause ending in " AND ", and unset ones add nothing, so with no criteria
    /// the result is empty. Example: with only ContaControleId and DocumentoNumero set, the builder
    /// holds "ContaControleId = '&lt;guid&gt;' AND DocumentoNumero LIKE '%p%' AND ", where p is
    /// Parse's output. The trailing " AND " is then cut.
    /// </summary>
    public string GetFilter() {
      CultureInfo ci = new CultureInfo("en-US");

      // Clauses are appended in the order of the checks below, and that order carries through to
      // the result.
      StringBuilder sb = new StringBuilder();

      // A Guid is written in its default hyphenated text form inside single quotes.
      if (_id != Guid.Empty) {
        sb.Append(String.Format("Id = '{0}' AND ", this._id));
      }

      if (this._contaControleId != Guid.Empty) {
        sb.Append(String.Format("ContaControleId = '{0}' AND ", this._contaControleId));
      }

      // When parsing fails, TryParse leaves its out value at DateTime.MinValue. The check below
      // treats that as no bound, so bad text is skipped rather than throwing.
      if (!string.IsNullOrEmpty(this._dataDe)) {
        DateTime _dataDeAux = DateTime.MinValue;
        DateTime.TryParse(this._dataDe, out _dataDeAux);
        if (_dataDeAux != DateTime.MinValue) {
          // The "s" format writes the sortable yyyy-MM-ddTHH:mm:ss form, so the date literal has
          // the same layout whatever the current culture is.
          sb.Append(String.Format("Data >= '{0}' AND ", _dataDeAux.ToString("s")));
        }
      }

      if (!string.IsNullOrEmpty(this._dataAte)) {
        DateTime _dataAteAux = DateTime.MinValue;
        // Only a successful parse is moved forward. A failed parse stays at MinValue and is
        // skipped by the next check.
        if (DateTime.TryParse(this._dataAte, out _dataAteAux)) {
          // Adding a day turns the inclusive end date into an exclusive bound. End day D at
          // 00:00:00 becomes day D+1 at 00:00:00, so "<" still matches every time during day D. A
          // value that includes a time of day is also moved by a full 24 hours.
          _dataAteAux = _dataAteAux.AddDays(1);
        }
        if (_dataAteAux != DateTime.MinValue) {
          sb.Append(String.Format("Data < '{0}' AND ", _dataAteAux.ToString("s")));
        }
      }

      if (this._documentoTipo != String.Empty) {
        // Doubling single quotes keeps a quote inside the value from closing the literal early;
        // for example a'b is written as a''b.
        sb.Append(String.Format("DocumentoTipo = '{0}' AND ", this._documentoTipo.Replace("'", "''")));
      }

      // Text criteria pass through FilterParser.Parse before insertion. This group wraps the
      // result in % for a contains-match.
      if (!String.IsNullOrEmpty(this._documentoNumero)) { sb.Append(string.Format("DocumentoNumero LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._documentoNumero))); }
      if (!String.IsNullOrEmpty(this._notaFiscalNumero)) { sb.Append(string.Format("NotaFiscalNumero LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._notaFiscalNumero))); }
      if (!String.IsNullOrEmpty(this._descricao)) { sb.Append(string.Format("Descricao LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._descricao))); }
      if (!String.IsNullOrEmpty(this._referencia)) { sb.Append(string.Format("Referencia LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._referencia))); }
      // These criteria get no added % wildcards, so whether a row matches depends on the pattern
      // Parse returns.
      if (!String.IsNullOrEmpty(this._valorBruto)) { sb.Append(string.Format("ValorBruto LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valorBruto))); }
      if (!String.IsNullOrEmpty(this._valor)) { sb.Append(string.Format("Valor LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valor))); }
      if (!String.IsNullOrEmpty(this._valorPrevisto)) { sb.Append(string.Format("ValorPrevisto LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valorPrevisto))); }
      if (!String.IsNullOrEmpty(this._saldo)) { sb.Append(string.Format("Saldo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._saldo))); }
      if (!String.IsNullOrEmpty(this._verObservacoes)) { sb.Append(string.Format("VerObservacoes LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._verObservacoes))); }

      if (this._planoContaId != Guid.Empty) {
        sb.Append(String.Format("PlanoContaId = '{0}' AND ", this._planoContaId));
      }

      if (this._centroCustoId != Guid.Empty) {
        sb.Append(String.Format("CentroCustoId = '{0}' AND ", this._centroCustoId));
      }

      if (this._contatoId != Guid.Empty) {
        sb.Append(String.Format("ContatoId = '{0}' AND ", this._contatoId));
      }

      if (this._contratoId != Guid.Empty) {
        sb.Append(String.Format("ContratoId = '{0}' AND ", this._contratoId));
      }

      // Same parse-or-skip rule as DataDe, applied to EntradaDataHora.
      if (!string.IsNullOrEmpty(this._entradaDataHoraDe)) {
        DateTime _entradaDataHoraDeAux = DateTime.MinValue;
        DateTime.TryParse(this._entradaDataHoraDe, out _entradaDataHoraDeAux);
        if (_entradaDataHoraDeAux != DateTime.MinValue) {
          sb.Append(String.Format("EntradaDataHora >= '{0}' AND ", _entradaDataHoraDeAux.ToString("s")));
        }
      }

      // Same add-one-day exclusive upper bound as DataAte.
      if (!string.IsNullOrEmpty(this._entradaDataHoraAte)) {
        DateTime _entradaDataHoraAteAux = DateTime.MinValue;
        if (DateTime.TryParse(this._entradaDataHoraAte, out _entradaDataHoraAteAux)) {
          _entradaDataHoraAteAux = _entradaDataHoraAteAux.AddDays(1);
        }
        if (_entradaDataHoraAteAux != DateTime.MinValue) {
          sb.Append(String.Format("EntradaDataHora < '{0}' AND ", _entradaDataHoraAteAux.ToString("s")));
        }
      }

      // Lower bound on CompetenciaData, skipped when the text does not parse.
      if (!string.IsNullOrEmpty(this._competenciaDataDe)) {
        DateTime _competenciaDataDeAux = DateTime.MinValue;
        DateTime.TryParse(this._competenciaDataDe, out _competenciaDataDeAux);
        if (_competenciaDataDeAux != DateTime.MinValue) {
          sb.Append(String.Format("CompetenciaData >= '{0}' AND ", _competenciaDataDeAux.ToString("s")));
        }
      }

      // Exclusive upper bound one day past the parsed CompetenciaData value.
      if (!string.IsNullOrEmpty(this._competenciaDataAte)) {
        DateTime _competenciaDataAteAux = DateTime.MinValue;
        if (DateTime.TryParse(this._competenciaDataAte, out _competenciaDataAteAux)) {
          _competenciaDataAteAux = _competenciaDataAteAux.AddDays(1);
        }
        if (_competenciaDataAteAux != DateTime.MinValue) {
          sb.Append(String.Format("CompetenciaData < '{0}' AND ", _competenciaDataAteAux.ToString("s")));
        }
      }

      // These text criteria are compared through Parse without wildcards.
      if (!String.IsNullOrEmpty(this._verificado)) { sb.Append(string.Format("Verificado LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._verificado))); }
      if (!String.IsNullOrEmpty(this._confirmado)) { sb.Append(string.Format("Confirmado LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._confirmado))); }
      if (!String.IsNullOrEmpty(this._movimentacaoInterna)) { sb.Append(string.Format("MovimentacaoInterna LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._movimentacaoInterna))); }

      if (this._contaCapitalOrigemId != Guid.Empty) {
        sb.Append(String.Format("ContaCapitalOrigemId = '{0}' AND ", this._contaCapitalOrigemId));
      }

      if (this._contaCapitalDestinoId != Guid.Empty) {
        sb.Append(String.Format("ContaCapitalDestinoId = '{0}' AND ", this._contaCapitalDestinoId));
      }

      // Exact match with quote doubling, the same as DocumentoTipo.
      if (this._transferenciaNumero != String.Empty) {
        sb.Append(String.Format("TransferenciaNumero = '{0}' AND ", this._transferenciaNumero.Replace("'", "''")));
      }

      // Contains-matches with % on both sides.
      if (!String.IsNullOrEmpty(this._banco)) { sb.Append(string.Format("Banco LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._banco))); }
      if (!String.IsNullOrEmpty(this._agencia)) { sb.Append(string.Format("Agencia LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._agencia))); }
      if (!String.IsNullOrEmpty(this._conta)) { sb.Append(string.Format("Conta LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._conta))); }
      if (!String.IsNullOrEmpty(this._chequeNumero)) { sb.Append(string.Format("ChequeNumero LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._chequeNumero))); }
      if (!String.IsNullOrEmpty(this._observacoes)) { sb.Append(string.Format("Observacoes LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._observacoes))); }
      if (!String.IsNullOrEmpty(this._adicionalCobranca)) { sb.Append(string.Format("AdicionalCobranca LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._adicionalCobranca))); }

      // Lower bound on CobrancaProximoContatoData, skipped when the text does not parse.
      if (!string.IsNullOrEmpty(this._cobrancaProximoContatoDataDe)) {
        DateTime _cobrancaProximoContatoDataDeAux = DateTime.MinValue;
        DateTime.TryParse(this._cobrancaProximoContatoDataDe, out _cobrancaProximoContatoDataDeAux);
        if (_cobrancaProximoContatoDataDeAux != DateTime.MinValue) {
          sb.Append(String.Format("CobrancaProximoContatoData >= '{0}' AND ", _cobrancaProximoContatoDataDeAux.ToString("s")));
        }
      }

      // Upper bound on CobrancaProximoContatoData, moved forward one day for the "<" comparison.
      if (!string.IsNullOrEmpty(this._cobrancaProximoContatoDataAte)) {
        DateTime _cobrancaProximoContatoDataAteAux = DateTime.MinValue;
        if (DateTime.TryParse(this._cobrancaProximoContatoDataAte, out _cobrancaProximoContatoDataAteAux)) {
          _cobrancaProximoContatoDataAteAux = _cobrancaProximoContatoDataAteAux.AddDays(1);
        }
        if (_cobrancaProximoContatoDataAteAux != DateTime.MinValue) {
          sb.Append(String.Format("CobrancaProximoContatoData < '{0}' AND ", _cobrancaProximoContatoDataAteAux.ToString("s")));
        }
      }

      // Only CobrancaSituacao in this run gets % wildcards.
      if (!String.IsNullOrEmpty(this._cobrancaSituacao)) { sb.Append(string.Format("CobrancaSituacao LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._cobrancaSituacao))); }
      if (!String.IsNullOrEmpty(this._numeroRenegociacoes)) { sb.Append(string.Format("NumeroRenegociacoes LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._numeroRenegociacoes))); }
      if (!String.IsNullOrEmpty(this._emailEnviado)) { sb.Append(string.Format("EmailEnviado LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._emailEnviado))); }

      // Lower bound on EmailEnviadoDataHora, skipped when the text does not parse.
      if (!string.IsNullOrEmpty(this._emailEnviadoDataHoraDe)) {
        DateTime _emailEnviadoDataHoraDeAux = DateTime.MinValue;
        DateTime.TryParse(this._emailEnviadoDataHoraDe, out _emailEnviadoDataHoraDeAux);
        if (_emailEnviadoDataHoraDeAux != DateTime.MinValue) {
          sb.Append(String.Format("EmailEnviadoDataHora >= '{0}' AND ", _emailEnviadoDataHoraDeAux.ToString("s")));
        }
      }

      // Upper bound on EmailEnviadoDataHora, moved forward one day for the "<" comparison.
      if (!string.IsNullOrEmpty(this._emailEnviadoDataHoraAte)) {
        DateTime _emailEnviadoDataHoraAteAux = DateTime.MinValue;
        if (DateTime.TryParse(this._emailEnviadoDataHoraAte, out _emailEnviadoDataHoraAteAux)) {
          _emailEnviadoDataHoraAteAux = _emailEnviadoDataHoraAteAux.AddDays(1);
        }
        if (_emailEnviadoDataHoraAteAux != DateTime.MinValue) {
          sb.Append(String.Format("EmailEnviadoDataHora < '{0}' AND ", _emailEnviadoDataHoraAteAux.ToString("s")));
        }
      }

      if (!String.IsNullOrEmpty(this._valorRetencoes)) { sb.Append(string.Format("ValorRetencoes LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valorRetencoes))); }
      if (!String.IsNullOrEmpty(this._valorDescontos)) { sb.Append(string.Format("ValorDescontos LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valorDescontos))); }
      if (!String.IsNullOrEmpty(this._valorMultaJuros)) { sb.Append(string.Format("ValorMultaJuros LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._valorMultaJuros))); }

      if (this._contaControleDestinoId != Guid.Empty) {
        sb.Append(String.Format("ContaControleDestinoId = '{0}' AND ", this._contaControleDestinoId));
      }

      if (!String.IsNullOrEmpty(this._excluido)) { sb.Append(string.Format("Excluido LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._excluido))); }
      if (!String.IsNullOrEmpty(this._lancamentoTipo)) { sb.Append(string.Format("LancamentoTipo LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._lancamentoTipo))); }
      if (!String.IsNullOrEmpty(this._descricaoPadrao)) { sb.Append(string.Format("DescricaoPadrao LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._descricaoPadrao))); }
      if (!String.IsNullOrEmpty(this._numeroPedido)) { sb.Append(string.Format("NumeroPedido LIKE '%{0}%' AND ", OtimizaCsla.FilterParser.Parse(this._numeroPedido))); }

      if (this._unidadeOrganizacionalId != Guid.Empty) {
        sb.Append(String.Format("UnidadeOrganizacionalId = '{0}' AND ", this._unidadeOrganizacionalId));
      }

      if (this._grupoGerencialId != Guid.Empty) {
        sb.Append(String.Format("GrupoGerencialId = '{0}' AND ", this._grupoGerencialId));
      }

      if (!String.IsNullOrEmpty(this._sequenciaLancamento)) { sb.Append(string.Format("SequenciaLancamento LIKE '{0}' AND ", OtimizaCsla.FilterParser.Parse(this._sequenciaLancamento))); }

      // GenericFilter is appended last and wrapped in parentheses. The preceding clause's trailing
      // " AND " then joins the whole OR group as a single term.
      if (this._genericFilter != String.Empty) {
        // Parsed once and reused for every column in the group.
        string _genericFilterAux = OtimizaCsla.FilterParser.Parse(this._genericFilter);
        sb.Append("(");
        // Compared with LIKE here, though DocumentoTipo's own clause uses "=". For the other
        // columns, % use in this group follows their individual clauses above.
        sb.Append(string.Format("DocumentoTipo LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("DocumentoNumero LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("NotaFiscalNumero LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("Descricao LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("Referencia LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("ValorBruto LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Valor LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("ValorPrevisto LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Saldo LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("VerObservacoes LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Verificado LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Confirmado LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("MovimentacaoInterna LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("TransferenciaNumero LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Banco LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("Agencia LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("Conta LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("ChequeNumero LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("Observacoes LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("AdicionalCobranca LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("CobrancaSituacao LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("NumeroRenegociacoes LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("EmailEnviado LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("ValorRetencoes LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("ValorDescontos LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("ValorMultaJuros LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("Excluido LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("LancamentoTipo LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("DescricaoPadrao LIKE '{0}' OR ", _genericFilterAux));
        sb.Append(string.Format("NumeroPedido LIKE '%{0}%' OR ", _genericFilterAux));
        sb.Append(string.Format("SequenciaLancamento LIKE '{0}' OR ", _genericFilterAux));
        // The group closes as " OR )", which the trim step below reduces to ")".
        sb.Append(")");
      }

      string filterAux = sb.ToString();

      // Removes the last five characters when they are " AND ", the joiner left by the final
      // clause. When GenericFilter is set the text ends in " OR )" instead, so this test fails and
      // the next one applies.
      if (filterAux != String.Empty && filterAux.Substring(filterAux.Length - 5, 5) == " AND ") {
        filterAux = filterAux.Remove(filterAux.Length - 5, 5);
      }

      // Removal starts five characters from the end but takes only four, so it deletes " OR " and
      // keeps the closing parenthesis. For example, "...SequenciaLancamento LIKE 'x' OR )" becomes
      // "...SequenciaLancamento LIKE 'x')".
      if (filterAux != String.Empty && filterAux.Substring(filterAux.Length - 5, 5) == " OR )") {
        filterAux = filterAux.Remove(filterAux.Length - 5, 4);
      }

      // Caches the result, so Filter returns this text until GetFilter runs again.
      this._filter = filterAux;

      return _filter;
    }
  }
  #endregion
}
