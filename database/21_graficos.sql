-- The payments and receipts chart (GraficoPagamentoRecebimento): the entries of the chosen accounts in a period, in
-- date order, each with its value, date, kind (P: payment, a debit; R: receipt, a credit) and the account's unit.
-- @Conta is the list of account ids as the chart sends it, quoted ('id1','id2' or 'id1,id2').

DELIMITER //

CREATE PROCEDURE Financeiro_PagamentoRecebimento_ObterDataValor(IN DataInicial DATETIME, IN DataFinal DATETIME,
    IN Conta TEXT)
BEGIN
    SELECT l.Valor, l.Data, IF(l.LancamentoTipo = 'D', 'P', 'R') AS Identificador, c.UnidadeOrganizacionalId AS EMPRESA
    FROM Financeiro_Lancamentos l
    JOIN Financeiro_Contas c ON c.Id = l.ContaControleId
    WHERE l.Excluido = 0 AND l.Data BETWEEN DataInicial AND DataFinal
      AND FIND_IN_SET(l.ContaControleId, REPLACE(REPLACE(Conta, '''', ''), ' ', '')) > 0
    ORDER BY l.Data, l.Sequencia;
END //

DELIMITER ;
