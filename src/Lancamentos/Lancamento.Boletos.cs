using System;
using System.Collections.Generic;
using FinanceiroLibrary.Boletos;
using FinanceiroLibrary.LancamentosBoleto;
using Mensagens;
using OtimizaCoreSF;

namespace FinanceiroLibrary.Lancamentos
{
    /// <summary>
    /// Lançamentos gerados pelo processamento do retorno de boletos: complemento de pagamento a menor, pagamento em
    /// duplicidade, recebimento movido para a conta do boleto e tarifas já lançadas.
    /// </summary>
    public partial class Lancamento
    {
        #region Boletos

        /// <summary>
        /// O boleto foi pago com valor inferior ao dos lançamentos vinculados: lança a diferença como um novo crédito a
        /// receber, na conta e com os dados do primeiro lançamento, e responde com o alerta do pagamento a menor.
        /// </summary>
        public static Mensagem GerarLancamentoDeComplementoDeBoleto(LancamentoBoletoViewListInfo lancamentos, Boleto boleto)
        {
            Lancamento original;
            // lancamentos must hold at least one item. Only the first one supplies the account,
            // plan, cost centre, contact and contract copied below.
            Mensagem mensagem = TryGet(lancamentos[0].LancamentoId, out original, true, null);
            if (!mensagem.Sucesso)
                return mensagem;

            Lancamento complemento;
            mensagem = TryNew(out complemento, null);
            if (!mensagem.Sucesso)
                return mensagem;

            complemento.ContaControleId = original.ContaControleId;
            complemento.LancamentoTipo = LancamentoTipoEnum.Credito;
            complemento.Data = DateTime.Today;
            complemento.Descricao = "COMPLEMENTO DO BOLETO " + boleto.NossoNumero;
            complemento.DocumentoNumero = boleto.NumeroDocumento;
            // Example: 150.00 due and 120.00 paid gives a 30.00 credit. ValorBruto must be at
            // least 0.01, so with nothing left to complement the new lançamento is invalid.
            complemento.ValorBruto = Boleto.CalcularValorAPagarBoleto(boleto, lancamentos) - boleto.ValorPago;
            complemento.PlanoContaId = original.PlanoContaId;
            complemento.CentroCustoId = original.CentroCustoId;
            complemento.ContatoId = original.ContatoId;
            complemento.ContratoId = original.ContratoId;

            mensagem = TrySave(ref complemento);
            if (!mensagem.Sucesso)
                return mensagem;

            return new Mensagem(string.Format(MensagemAlerta.BoletoPagoComValorInferior, boleto.NossoNumero));
        }

        /// <summary>
        /// Um lançamento vinculado ao boleto (só os créditos, com apenasCreditos) já foi recebido: o pagamento do boleto
        /// é em duplicidade e a resposta é o alerta de duplicidade.
        /// </summary>
        public static Mensagem VerificarSeExistePagamentodeBoletoDuplicado(LancamentoBoletoViewListInfo lancamentos, Boleto boleto, bool apenasCreditos)
        {
            foreach (LancamentoBoletoViewChildInfo item in lancamentos)
            {
                // Debits are skipped only when apenasCreditos is set.
                if (apenasCreditos && item.LancamentoTipo != LancamentoTipoEnum.Credito)
                    continue;

                Lancamento lancamento;
                Mensagem mensagem = TryGet(item.LancamentoId, out lancamento, true, null);
                if (!mensagem.Sucesso)
                    return mensagem;

                // The first confirmed lançamento decides; a load failure is returned before the
                // remaining items are checked.
                if (lancamento.Confirmado)
                    return new Mensagem(string.Format(MensagemAlerta.BoletoPagoEmDuplicidade, boleto.NossoNumero));
            }

            // An empty Mensagem means no duplicate was found, which is also the result for an
            // empty list.
            return new Mensagem();
        }

        /// <summary>
        /// O boleto foi pago: os lançamentos vinculados ficam confirmados, recebidos na conta do boleto e, sem
        /// manterDataDoLancamento, datados do pagamento.
        /// </summary>
        public static Mensagem MovimentarRecebimentoParaConta(LancamentoBoletoViewListInfo lancamentos, Boleto boleto, bool manterDataDoLancamento)
        {
            Mensagem mensagem = new Mensagem();
            foreach (LancamentoBoletoViewChildInfo item in lancamentos)
            {
                Lancamento lancamento;
                mensagem = TryGet(item.LancamentoId, out lancamento, true, null);
                if (!mensagem.Sucesso)
                    return mensagem;

                lancamento.Confirmado = true;
                lancamento.ContaCapitalDestinoId = boleto.ContaBancariaId;
                if (!manterDataDoLancamento)
                    lancamento.Data = boleto.PagoData;

                // Each lançamento is saved on its own, so a failure stops the loop with the
                // earlier ones already saved.
                mensagem = TrySave(ref lancamento);
                if (!mensagem.Sucesso)
                    return mensagem;
            }

            return mensagem;
        }

        /// <summary>
        /// Os débitos (não excluídos) de uma tarifa ou abatimento de boleto já lançados: mesma descrição, data e valor,
        /// com as observações que começam pelo filtro (LIKE).
        /// </summary>
        public static Mensagem TryGetTarifaOuAbatimentoDeBoleto(DateTime data, decimal valor, string descricao, string observacoes, out List<Lancamento> lancamentos)
        {
            // Values bind to the ? placeholders in order. observacoes is the LIKE pattern itself,
            // so the caller supplies any wildcard. The match is on Valor, not ValorBruto.
            return TrySelect(out lancamentos, "Descricao = ? AND Data = ? AND Valor = ? AND Observacoes LIKE ? AND LancamentoTipo = 'D' AND Excluido = 0",
                descricao, data, valor, observacoes);
        }

        #endregion
    }
}
