-- Financial entries (Lancamento): the columns that the account balance reads (Financeiro_Contas_SaldoNaData).
-- The entries module completes this table.

CREATE TABLE Financeiro_Lancamentos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaControleId CHAR(36),
    LancamentoTipo CHAR(1),
    Valor DECIMAL(18,2),
    Data DATETIME,
    Excluido TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId FOREIGN KEY (ContaControleId) REFERENCES Financeiro_Contas (Id)
);
