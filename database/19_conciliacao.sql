-- Bank reconciliation: the automatic reconciliation rules (ConciliacaoAutomaticaRegra), the grouping conditions of
-- statement lines (ConciliacaoCondicaoAgrupamento), the rules that create entries for unmatched lines
-- (ConciliacaoCriacaoLancamento) and the reconciliation parameters of a management group (ParametrosConciliacao), with
-- the views that their lists read. Constraint names longer than MariaDB's 64 characters are checked by the procedures,
-- which raise the name that the code looks for.

CREATE TABLE Financeiro_ConciliacaoAutomaticaRegras (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 0,
    Nome VARCHAR(255) NOT NULL,
    CondicaoExtrato VARCHAR(2000) NOT NULL DEFAULT '',
    CondicaoLancamento VARCHAR(2000) NOT NULL,
    AgruparLancamentos TINYINT(1) NOT NULL DEFAULT 0,
    Ordem INT NOT NULL DEFAULT 0,
    CONSTRAINT IX_Financeiro_ConciliacaoAutomaticaRegras UNIQUE (GrupoGerencialId, Nome),
    FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE TABLE Financeiro_ConciliacaoCondicoesAgrupamentos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 0,
    Nome VARCHAR(255) NOT NULL,
    CondicaoExtrato VARCHAR(2000) NOT NULL,
    CONSTRAINT IX_Financeiro_ConciliacaoCondicoesAgrupamento UNIQUE (GrupoGerencialId, Nome),
    FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE TABLE Financeiro_ConciliacaoCriacaoLancamentos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 0,
    Nome VARCHAR(255) NOT NULL,
    CondicaoExtrato VARCHAR(2000) NOT NULL,
    PlanoContaId CHAR(36) NULL,
    CentroCustoId CHAR(36) NULL,
    FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id),
    FOREIGN KEY (PlanoContaId) REFERENCES Financeiro_PlanoContas (Id),
    FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE TABLE Financeiro_ParametrosConciliacao (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    DiasAnterioresContaCapital INT NOT NULL DEFAULT 0,
    DiasPosterioresContaCapital INT NOT NULL DEFAULT 0,
    DiasAnterioresOutrasContas INT NOT NULL DEFAULT 0,
    DiasPosterioresOutrasContas INT NOT NULL DEFAULT 0,
    CONSTRAINT FK_Financeiro_ParametrosConciliacao_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE VIEW Financeiro_ConciliacaoAutomaticaRegras_View AS
SELECT r.Id, r.GrupoGerencialId, r.Ativo, r.Nome, r.CondicaoExtrato, r.CondicaoLancamento, r.AgruparLancamentos, r.Ordem
FROM Financeiro_ConciliacaoAutomaticaRegras r;

CREATE VIEW Financeiro_ConciliacaoCondicoesAgrupamento_View AS
SELECT c.Id, c.GrupoGerencialId, c.Ativo, c.Nome, c.CondicaoExtrato
FROM Financeiro_ConciliacaoCondicoesAgrupamentos c;

CREATE VIEW Financeiro_ConciliacaoCriacaoLancamentos_View AS
SELECT l.Id, l.GrupoGerencialId, l.Ativo, l.Nome, l.CondicaoExtrato, l.PlanoContaId, l.CentroCustoId,
       pc.Nome AS PlanoContaNome, cc.Nome AS CentroCustoNome
FROM Financeiro_ConciliacaoCriacaoLancamentos l
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = l.PlanoContaId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = l.CentroCustoId;

CREATE VIEW Financeiro_ParametrosConciliacao_View AS
SELECT p.Id, p.GrupoGerencialId, p.DiasAnterioresContaCapital, p.DiasPosterioresContaCapital,
       p.DiasAnterioresOutrasContas, p.DiasPosterioresOutrasContas
FROM Financeiro_ParametrosConciliacao p;

DELIMITER //

-- Automatic reconciliation rules: a new rule comes last in its group's order.
CREATE PROCEDURE Financeiro_ConciliacaoAutomaticaRegras_Get(IN Id CHAR(36))
BEGIN
    SELECT r.Id, r.GrupoGerencialId, r.Ativo, r.Nome, r.CondicaoExtrato, r.CondicaoLancamento, r.AgruparLancamentos, r.Ordem
    FROM Financeiro_ConciliacaoAutomaticaRegras r
    WHERE r.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoAutomaticaRegras_Verificar(IN GrupoGerencialId CHAR(36))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Principal_GruposGerenciais g WHERE g.Id = GrupoGerencialId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_ConciliacaoAutomaticaRegras_Principal_GruposGerenciais';
    END IF;
END //

CREATE PROCEDURE Financeiro_ConciliacaoAutomaticaRegras_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000), IN CondicaoLancamento VARCHAR(2000), IN AgruparLancamentos TINYINT(1))
BEGIN
    DECLARE NovaOrdem INT;
    CALL Financeiro_ConciliacaoAutomaticaRegras_Verificar(GrupoGerencialId);
    -- a plain read, then a plain insert: an INSERT ... SELECT locks the index gap and deadlocks with another group's insert
    SELECT COALESCE(MAX(r.Ordem), 0) + 1 INTO NovaOrdem FROM Financeiro_ConciliacaoAutomaticaRegras r WHERE r.GrupoGerencialId = GrupoGerencialId;
    INSERT INTO Financeiro_ConciliacaoAutomaticaRegras (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato, CondicaoLancamento,
        AgruparLancamentos, Ordem)
    VALUES (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato, CondicaoLancamento, AgruparLancamentos, NovaOrdem);
END //

CREATE PROCEDURE Financeiro_ConciliacaoAutomaticaRegras_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000), IN CondicaoLancamento VARCHAR(2000), IN AgruparLancamentos TINYINT(1),
    IN Ordem INT)
BEGIN
    CALL Financeiro_ConciliacaoAutomaticaRegras_Verificar(GrupoGerencialId);
    UPDATE Financeiro_ConciliacaoAutomaticaRegras r
    SET r.GrupoGerencialId = GrupoGerencialId, r.Ativo = Ativo, r.Nome = Nome, r.CondicaoExtrato = CondicaoExtrato,
        r.CondicaoLancamento = CondicaoLancamento, r.AgruparLancamentos = AgruparLancamentos, r.Ordem = Ordem
    WHERE r.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoAutomaticaRegras_Delete(IN Id CHAR(36))
BEGIN
    DELETE r FROM Financeiro_ConciliacaoAutomaticaRegras r WHERE r.Id = Id;
END //

-- Grouping conditions of statement lines.
CREATE PROCEDURE Financeiro_ConciliacaoCondicoesAgrupamentos_Get(IN Id CHAR(36))
BEGIN
    SELECT c.Id, c.GrupoGerencialId, c.Ativo, c.Nome, c.CondicaoExtrato
    FROM Financeiro_ConciliacaoCondicoesAgrupamentos c
    WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCondicoesAgrupamentos_Verificar(IN GrupoGerencialId CHAR(36))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Principal_GruposGerenciais g WHERE g.Id = GrupoGerencialId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_ConciliacaoCondicoesAgrupamento_Principal_GruposGerenciais';
    END IF;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCondicoesAgrupamentos_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000))
BEGIN
    CALL Financeiro_ConciliacaoCondicoesAgrupamentos_Verificar(GrupoGerencialId);
    INSERT INTO Financeiro_ConciliacaoCondicoesAgrupamentos (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato)
    VALUES (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato);
END //

CREATE PROCEDURE Financeiro_ConciliacaoCondicoesAgrupamentos_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000))
BEGIN
    CALL Financeiro_ConciliacaoCondicoesAgrupamentos_Verificar(GrupoGerencialId);
    UPDATE Financeiro_ConciliacaoCondicoesAgrupamentos c
    SET c.GrupoGerencialId = GrupoGerencialId, c.Ativo = Ativo, c.Nome = Nome, c.CondicaoExtrato = CondicaoExtrato
    WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCondicoesAgrupamentos_Delete(IN Id CHAR(36))
BEGIN
    DELETE c FROM Financeiro_ConciliacaoCondicoesAgrupamentos c WHERE c.Id = Id;
END //

-- Rules that create entries for unmatched statement lines.
CREATE PROCEDURE Financeiro_ConciliacaoCriacaoLancamentos_Get(IN Id CHAR(36))
BEGIN
    SELECT l.Id, l.GrupoGerencialId, l.Ativo, l.Nome, l.CondicaoExtrato, l.PlanoContaId, l.CentroCustoId
    FROM Financeiro_ConciliacaoCriacaoLancamentos l
    WHERE l.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCriacaoLancamentos_Verificar(IN Id CHAR(36), IN GrupoGerencialId CHAR(36),
    IN Nome VARCHAR(255), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Principal_GruposGerenciais g WHERE g.Id = GrupoGerencialId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_ConciliacaoCriacaoLancamentos_Principal_GruposGerenciais';
    END IF;
    IF PlanoContaId IS NOT NULL AND NOT EXISTS (SELECT 1 FROM Financeiro_PlanoContas p WHERE p.Id = PlanoContaId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_PlanoContas';
    END IF;
    IF CentroCustoId IS NOT NULL AND NOT EXISTS (SELECT 1 FROM Financeiro_CentrosCustos c WHERE c.Id = CentroCustoId) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_ConciliacaoCriacaoLancamentos_Financeiro_CentrosCustos';
    END IF;
    IF EXISTS (SELECT 1 FROM Financeiro_ConciliacaoCriacaoLancamentos l
               WHERE l.GrupoGerencialId = GrupoGerencialId AND l.Nome = Nome AND l.Id <> Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'IX_Financeiro_ConciliacaoCriacaoLancamentos_GrupoGerencialId_Nome';
    END IF;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCriacaoLancamentos_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36))
BEGIN
    CALL Financeiro_ConciliacaoCriacaoLancamentos_Verificar(Id, GrupoGerencialId, Nome, PlanoContaId, CentroCustoId);
    INSERT INTO Financeiro_ConciliacaoCriacaoLancamentos (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato, PlanoContaId, CentroCustoId)
    VALUES (Id, GrupoGerencialId, Ativo, Nome, CondicaoExtrato, PlanoContaId, CentroCustoId);
END //

CREATE PROCEDURE Financeiro_ConciliacaoCriacaoLancamentos_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Ativo TINYINT(1),
    IN Nome VARCHAR(255), IN CondicaoExtrato VARCHAR(2000), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36))
BEGIN
    CALL Financeiro_ConciliacaoCriacaoLancamentos_Verificar(Id, GrupoGerencialId, Nome, PlanoContaId, CentroCustoId);
    UPDATE Financeiro_ConciliacaoCriacaoLancamentos l
    SET l.GrupoGerencialId = GrupoGerencialId, l.Ativo = Ativo, l.Nome = Nome, l.CondicaoExtrato = CondicaoExtrato,
        l.PlanoContaId = PlanoContaId, l.CentroCustoId = CentroCustoId
    WHERE l.Id = Id;
END //

CREATE PROCEDURE Financeiro_ConciliacaoCriacaoLancamentos_Delete(IN Id CHAR(36))
BEGIN
    DELETE l FROM Financeiro_ConciliacaoCriacaoLancamentos l WHERE l.Id = Id;
END //

-- Reconciliation parameters of a management group.
CREATE PROCEDURE Financeiro_ParametrosConciliacao_Get(IN Id CHAR(36))
BEGIN
    SELECT p.Id, p.GrupoGerencialId, p.DiasAnterioresContaCapital, p.DiasPosterioresContaCapital,
           p.DiasAnterioresOutrasContas, p.DiasPosterioresOutrasContas
    FROM Financeiro_ParametrosConciliacao p
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_ParametrosConciliacao_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36),
    IN DiasAnterioresContaCapital INT, IN DiasPosterioresContaCapital INT, IN DiasAnterioresOutrasContas INT,
    IN DiasPosterioresOutrasContas INT)
BEGIN
    INSERT INTO Financeiro_ParametrosConciliacao (Id, GrupoGerencialId, DiasAnterioresContaCapital, DiasPosterioresContaCapital,
        DiasAnterioresOutrasContas, DiasPosterioresOutrasContas)
    VALUES (Id, GrupoGerencialId, DiasAnterioresContaCapital, DiasPosterioresContaCapital, DiasAnterioresOutrasContas,
        DiasPosterioresOutrasContas);
END //

CREATE PROCEDURE Financeiro_ParametrosConciliacao_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36),
    IN DiasAnterioresContaCapital INT, IN DiasPosterioresContaCapital INT, IN DiasAnterioresOutrasContas INT,
    IN DiasPosterioresOutrasContas INT)
BEGIN
    UPDATE Financeiro_ParametrosConciliacao p
    SET p.GrupoGerencialId = GrupoGerencialId, p.DiasAnterioresContaCapital = DiasAnterioresContaCapital,
        p.DiasPosterioresContaCapital = DiasPosterioresContaCapital, p.DiasAnterioresOutrasContas = DiasAnterioresOutrasContas,
        p.DiasPosterioresOutrasContas = DiasPosterioresOutrasContas
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_ParametrosConciliacao_Delete(IN Id CHAR(36))
BEGIN
    DELETE p FROM Financeiro_ParametrosConciliacao p WHERE p.Id = Id;
END //

DELIMITER ;
