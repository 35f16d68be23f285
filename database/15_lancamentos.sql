-- Financial entries (Lancamento): the table, the view that the entry lists and searches read, the procedures that the
-- attribute-driven Lancamento calls (one @parameter per property), and the views of the descriptions and deletion
-- reasons used on entries.

CREATE TABLE Financeiro_Lancamentos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Sequencia BIGINT NOT NULL AUTO_INCREMENT UNIQUE,
    ContaControleId CHAR(36) NOT NULL,
    ContaControleDestinoId CHAR(36) NULL,
    LancamentoTipo CHAR(1) NOT NULL,
    Data DATETIME NOT NULL,
    CompetenciaData DATETIME NULL,
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    DescricaoPadrao TINYINT(1) NOT NULL DEFAULT 0,
    Referencia VARCHAR(50) NOT NULL DEFAULT '',
    Observacoes TEXT NOT NULL DEFAULT '',
    VerObservacoes TINYINT(1) NOT NULL DEFAULT 0,
    DocumentoTipo CHAR(36) NULL,
    DocumentoNumero VARCHAR(50) NOT NULL DEFAULT '',
    NotaFiscalNumero VARCHAR(50) NOT NULL DEFAULT '',
    ValorBruto DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorRetencoes DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorDescontos DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorMultaJuros DECIMAL(18,2) NOT NULL DEFAULT 0,
    Valor DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    PlanoContaId CHAR(36) NULL,
    CentroCustoId CHAR(36) NULL,
    ContatoId CHAR(36) NULL,
    ContratoId CHAR(36) NULL,
    MedicaoId CHAR(36) NULL,
    Verificado TINYINT(1) NOT NULL DEFAULT 0,
    Confirmado TINYINT(1) NOT NULL DEFAULT 0,
    MovimentacaoInterna TINYINT(1) NOT NULL DEFAULT 0,
    ContaCapitalOrigemId CHAR(36) NULL,
    ContaCapitalDestinoId CHAR(36) NULL,
    TransferenciaNumero CHAR(36) NULL,
    Banco VARCHAR(50) NOT NULL DEFAULT '',
    Agencia VARCHAR(50) NOT NULL DEFAULT '',
    Conta VARCHAR(50) NOT NULL DEFAULT '',
    ChequeNumero VARCHAR(50) NOT NULL DEFAULT '',
    AdicionalCobranca VARCHAR(255) NOT NULL DEFAULT '',
    CobrancaProximoContatoData DATETIME NULL,
    CobrancaSituacao VARCHAR(255) NOT NULL DEFAULT '',
    NumeroRenegociacoes INT NOT NULL DEFAULT 0,
    EmailEnviado TINYINT(1) NOT NULL DEFAULT 0,
    EmailEnviadoDataHora DATETIME NULL,
    NumeroPedido VARCHAR(50) NOT NULL DEFAULT '',
    SistemaRemoto VARCHAR(20) NULL,
    InformacaoFaturamento VARCHAR(255) NOT NULL DEFAULT '',
    ConciliacaoTransacaoHash VARCHAR(255) NOT NULL DEFAULT '',
    Excluido TINYINT(1) NOT NULL DEFAULT 0,
    MotivoExclusao VARCHAR(255) NOT NULL DEFAULT '',
    MotivoExclusaoPadrao TINYINT(1) NOT NULL DEFAULT 0,
    EntradaDataHora DATETIME NULL,
    EntradaUsuario VARCHAR(50) NOT NULL DEFAULT '',
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    KEY IX_Financeiro_Lancamentos_ContaControleId_Data (ContaControleId, Data),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId FOREIGN KEY (ContaControleId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE VIEW Financeiro_Lancamentos_View AS
SELECT l.*, l.LancamentoTipo AS LancamentoTipoAbreviado,
       ct.CpfCnpj AS ContatoCpfCnpj, ct.NomeRazaoSocial AS ContatoNomeRazaoSocial, ct.NomeFantasia AS ContatoNomeFantasia,
       ct.Municipio AS ContatoMunicipio, ct.UF AS ContatoUf, c.Numero AS ContratoNumero,
       cc.Nome AS CentroCustoNome, pc.Nome AS PlanoContaNome
FROM Financeiro_Lancamentos l
LEFT JOIN Principal_Contatos ct ON ct.Id = l.ContatoId
LEFT JOIN Financeiro_Contratos c ON c.Id = l.ContratoId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = l.CentroCustoId
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = l.PlanoContaId;

-- The descriptions used on entries; each with whether it is a standard one and whether all its entries are deleted.
CREATE VIEW Financeiro_LancamentosDescricao_View AS
SELECT DISTINCT l.Descricao FROM Financeiro_Lancamentos l WHERE l.Excluido = 0;

CREATE VIEW Financeiro_LancamentosDescricaoPadrao_View AS
SELECT l.Descricao, MAX(l.DescricaoPadrao) AS DescricaoPadrao, MIN(l.Excluido) AS Excluido
FROM Financeiro_Lancamentos l GROUP BY l.Descricao;

-- The reasons given for deleting entries; each with whether it is a standard one.
CREATE VIEW Financeiro_LancamentosMotivoExclusaoPadrao_View AS
SELECT l.MotivoExclusao, MAX(l.MotivoExclusaoPadrao) AS MotivoExclusaoPadrao
FROM Financeiro_Lancamentos l WHERE l.MotivoExclusao <> '' GROUP BY l.MotivoExclusao;

DELIMITER //

CREATE PROCEDURE Financeiro_Lancamentos_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Financeiro_Lancamentos_View v WHERE v.Id = Id;
END //

-- Valor, the net value, is the gross value less retentions and discounts plus fines and interest.
CREATE PROCEDURE Financeiro_Lancamentos_Add(IN Id CHAR(36), OUT Sequencia BIGINT, IN ContaControleId CHAR(36),
    IN ContaControleDestinoId CHAR(36), IN LancamentoTipoAbreviado CHAR(1), IN Data DATETIME, IN CompetenciaData DATETIME,
    IN Descricao VARCHAR(255), IN DescricaoPadrao TINYINT(1), IN Referencia VARCHAR(50), IN Observacoes TEXT,
    IN DocumentoTipo CHAR(36), IN DocumentoNumero VARCHAR(50), IN ValorBruto DECIMAL(18,2), IN ValorPrevisto TINYINT(1),
    IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36), IN ContratoId CHAR(36),
    IN Verificado TINYINT(1), IN Confirmado TINYINT(1), IN MovimentacaoInterna TINYINT(1),
    IN ContaCapitalOrigemId CHAR(36), IN ContaCapitalDestinoId CHAR(36), IN TransferenciaNumero CHAR(36),
    IN MotivoExclusao VARCHAR(255), IN MotivoExclusaoPadrao TINYINT(1))
BEGIN
    INSERT INTO Financeiro_Lancamentos (Id, ContaControleId, ContaControleDestinoId, LancamentoTipo, Data, CompetenciaData,
        Descricao, DescricaoPadrao, Referencia, Observacoes, DocumentoTipo, DocumentoNumero, ValorBruto, Valor,
        ValorPrevisto, PlanoContaId, CentroCustoId, ContatoId, ContratoId, Verificado, Confirmado, MovimentacaoInterna,
        ContaCapitalOrigemId, ContaCapitalDestinoId, TransferenciaNumero, MotivoExclusao, MotivoExclusaoPadrao,
        EntradaDataHora, UltimaAlteracaoDataHora)
    VALUES (Id, ContaControleId, ContaControleDestinoId, LancamentoTipoAbreviado, Data, CompetenciaData, Descricao,
        DescricaoPadrao, Referencia, Observacoes, DocumentoTipo, DocumentoNumero, ValorBruto, ValorBruto, ValorPrevisto,
        PlanoContaId, CentroCustoId, ContatoId, ContratoId, Verificado, Confirmado, MovimentacaoInterna,
        ContaCapitalOrigemId, ContaCapitalDestinoId, TransferenciaNumero, MotivoExclusao, MotivoExclusaoPadrao, NOW(), NOW());
    SELECT l.Sequencia INTO Sequencia FROM Financeiro_Lancamentos l WHERE l.Id = Id;
END //

CREATE PROCEDURE Financeiro_Lancamentos_Update(IN Id CHAR(36), OUT Sequencia BIGINT, IN ContaControleId CHAR(36),
    IN ContaControleDestinoId CHAR(36), IN LancamentoTipoAbreviado CHAR(1), IN Data DATETIME, IN CompetenciaData DATETIME,
    IN Descricao VARCHAR(255), IN DescricaoPadrao TINYINT(1), IN Referencia VARCHAR(50), IN Observacoes TEXT,
    IN DocumentoTipo CHAR(36), IN DocumentoNumero VARCHAR(50), IN ValorBruto DECIMAL(18,2), IN ValorPrevisto TINYINT(1),
    IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36), IN ContratoId CHAR(36),
    IN Verificado TINYINT(1), IN Confirmado TINYINT(1), IN MovimentacaoInterna TINYINT(1),
    IN ContaCapitalOrigemId CHAR(36), IN ContaCapitalDestinoId CHAR(36), IN TransferenciaNumero CHAR(36),
    IN MotivoExclusao VARCHAR(255), IN MotivoExclusaoPadrao TINYINT(1))
BEGIN
    UPDATE Financeiro_Lancamentos l SET l.ContaControleId = ContaControleId, l.ContaControleDestinoId = ContaControleDestinoId,
        l.LancamentoTipo = LancamentoTipoAbreviado, l.Data = Data, l.CompetenciaData = CompetenciaData,
        l.Descricao = Descricao, l.DescricaoPadrao = DescricaoPadrao, l.Referencia = Referencia,
        l.Observacoes = Observacoes, l.DocumentoTipo = DocumentoTipo, l.DocumentoNumero = DocumentoNumero,
        l.ValorBruto = ValorBruto, l.Valor = ValorBruto - l.ValorRetencoes - l.ValorDescontos + l.ValorMultaJuros,
        l.ValorPrevisto = ValorPrevisto, l.PlanoContaId = PlanoContaId, l.CentroCustoId = CentroCustoId,
        l.ContatoId = ContatoId, l.ContratoId = ContratoId, l.Verificado = Verificado, l.Confirmado = Confirmado,
        l.MovimentacaoInterna = MovimentacaoInterna, l.ContaCapitalOrigemId = ContaCapitalOrigemId,
        l.ContaCapitalDestinoId = ContaCapitalDestinoId, l.TransferenciaNumero = TransferenciaNumero,
        l.MotivoExclusao = MotivoExclusao, l.MotivoExclusaoPadrao = MotivoExclusaoPadrao, l.UltimaAlteracaoDataHora = NOW()
    WHERE l.Id = Id;
    SELECT l.Sequencia INTO Sequencia FROM Financeiro_Lancamentos l WHERE l.Id = Id;
END //

-- An entry is deleted by marking it: it leaves the balances and lists, and keeps its deletion reason.
CREATE PROCEDURE Financeiro_Lancamentos_Delete(IN Id CHAR(36))
BEGIN
    UPDATE Financeiro_Lancamentos l SET l.Excluido = 1, l.UltimaAlteracaoDataHora = NOW() WHERE l.Id = Id;
END //

-- The plan account, type and destination account of the last entry with the description (leaving one entry out).
CREATE PROCEDURE Financeiro_Lancamentos_GetPlanoContaPorDescricao(IN LancamentoIdDesconsiderado CHAR(36), IN Descricao VARCHAR(255))
BEGIN
    SELECT l.PlanoContaId, l.LancamentoTipo, l.ContaControleDestinoId
    FROM Financeiro_Lancamentos l
    WHERE l.Descricao = Descricao AND l.Id <> LancamentoIdDesconsiderado AND l.Excluido = 0 AND l.PlanoContaId IS NOT NULL
    ORDER BY l.Sequencia DESC LIMIT 1;
END //

DELIMITER ;
