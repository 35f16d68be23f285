-- Boleto remittance and return files, and the lists of entries to return: the payments (entries of payment
-- accounts) and the entries with the state of their boletos (one row per boleto linked, or one row without).

CREATE VIEW Financeiro_LancamentosRetornaPagamentos_View AS
SELECT l.Id, l.Sequencia AS SequenciaLancamento, l.ContaControleId, l.Data, l.DocumentoTipo, l.DocumentoNumero,
       l.NotaFiscalNumero, l.Descricao, l.Referencia, l.ValorBruto, l.Valor, l.ValorPrevisto, l.Valor AS Saldo,
       l.VerObservacoes, l.PlanoContaId, l.CentroCustoId, l.ContatoId, l.ContratoId, l.EntradaDataHora,
       l.CompetenciaData, l.Verificado, l.Confirmado, l.MovimentacaoInterna, l.ContaCapitalOrigemId,
       l.ContaCapitalDestinoId, l.TransferenciaNumero, l.Banco, l.Agencia, l.Conta, l.ChequeNumero, l.Observacoes,
       CAST(l.AdicionalCobranca AS DECIMAL(18,2)) AS AdicionalCobranca, l.CobrancaProximoContatoData, l.CobrancaSituacao, l.NumeroRenegociacoes, l.EmailEnviado,
       l.EmailEnviadoDataHora, l.ValorRetencoes, l.ValorDescontos, l.ValorMultaJuros, l.ContaControleDestinoId,
       l.Excluido, l.LancamentoTipo, l.DescricaoPadrao, l.NumeroPedido, c.UnidadeOrganizacionalId, u.GrupoGerencialId
FROM Financeiro_Lancamentos l
JOIN Financeiro_Contas c ON c.Id = l.ContaControleId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
WHERE c.ContaTipo = 'P';
