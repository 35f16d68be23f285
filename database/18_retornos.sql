-- Boleto remittance and return files, and the lists of entries to return: the payments (entries of payment
-- accounts) and the entries with the state of their boletos (one row per boleto linked, or one row without).

CREATE VIEW Financeiro_LancamentosRetornaPagamentos_View AS
SELECT l.Id, l.Sequencia AS SequenciaLancamento, l.ContaControleId, l.Data, l.DocumentoTipo, l.DocumentoNumero,
       l.NotaFiscalNumero, l.Descricao, l.Referencia, l.ValorBruto, l.Valor, l.ValorPrevisto, l.Valor AS Saldo,
       l.VerObservacoes, l.PlanoContaId, l.CentroCustoId, l.ContatoId, l.ContratoId, l.EntradaDataHora,
       l.CompetenciaData, l.Verificado, l.Confirmado, l.MovimentacaoInterna, l.ContaCapitalOrigemId,
       l.ContaCapitalDestinoId, l.TransferenciaNumero, l.Banco, l.Agencia, l.Conta, l.ChequeNumero, l.Observacoes,
       l.AdicionalCobranca, l.CobrancaProximoContatoData, l.CobrancaSituacao, l.NumeroRenegociacoes, l.EmailEnviado,
       l.EmailEnviadoDataHora, l.ValorRetencoes, l.ValorDescontos, l.ValorMultaJuros, l.ContaControleDestinoId,
       l.Excluido, l.LancamentoTipo, l.DescricaoPadrao, l.NumeroPedido, c.UnidadeOrganizacionalId, u.GrupoGerencialId
FROM Financeiro_Lancamentos l
JOIN Financeiro_Contas c ON c.Id = l.ContaControleId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
WHERE c.ContaTipo = 'P';

CREATE VIEW Financeiro_LancamentosRetornaComBoletos_View AS
SELECT v.Id, v.Sequencia AS SequenciaLancamento, v.ContaControleId, v.Data, v.DocumentoTipo, v.DocumentoNumero,
       v.NotaFiscalNumero, v.Descricao, v.Referencia, v.ValorBruto, v.Valor, v.ValorPrevisto, v.Valor AS Saldo,
       v.VerObservacoes, v.PlanoContaId, v.ContaCapitalOrigemNome AS ContaBancariaOrigemNome,
       v.ContaCapitalDestinoNome AS ContaBancariaDestinoNome, v.PlanoContaNome AS PlanoConta, v.CentroCustoId,
       v.CentroCustoNome AS CentroCusto, v.ContatoId, v.ContratoId, v.EntradaDataHora, v.CompetenciaData, v.Verificado,
       v.Confirmado, v.MovimentacaoInterna, v.ContaCapitalOrigemId, v.ContaCapitalDestinoId, v.TransferenciaNumero,
       v.Banco, v.Agencia, v.Conta, v.ChequeNumero, v.Observacoes,
       v.AdicionalCobranca, v.CobrancaProximoContatoData,
       v.CobrancaSituacao, v.NumeroRenegociacoes, v.EmailEnviado, v.EmailEnviadoDataHora, v.ValorRetencoes,
       v.ValorDescontos, v.ValorMultaJuros, v.ContaControleDestinoId, v.ContaControleNome, v.ContratoNumero,
       v.ContatoCpfCnpj, v.ContatoNomeRazaoSocial, v.ContatoMunicipio AS Municipio, v.ContatoUf AS UF,
       v.ContaControleTipo AS ContaTipo, v.Excluido, v.DescricaoPadrao, v.NumeroPedido, v.LancamentoTipo,
       v.GrupoGerencialId, v.UnidadeOrganizacionalId,
       v.UnidadeOrganizacionalNomeIdentificacaoRapida AS NomeIdentificacaoRapida, v.ContatoNomeFantasia,
       lb.BoletoId, b.Baixado, b.BaixaGerada, b.Pago, b.SituacaoCodigo
FROM Financeiro_Lancamentos_View v
LEFT JOIN Financeiro_LancamentosBoletos lb ON lb.LancamentoId = v.Id
LEFT JOIN Financeiro_Boletos b ON b.Id = lb.BoletoId;
