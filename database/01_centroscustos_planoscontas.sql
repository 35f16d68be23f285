-- Cost centres (CentroCusto) and the chart of accounts (PlanoConta): two trees (ParentId, Nivel, Ordem), their
-- procedures, and the view that the chart's list reads.

CREATE TABLE Financeiro_CentrosCustos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(50) NOT NULL,
    Codigo VARCHAR(20) NOT NULL DEFAULT '',
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    Ordem INT NOT NULL DEFAULT 0,
    Nivel INT NOT NULL DEFAULT 0,
    ParentId CHAR(36) NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    RegistroVersao BINARY(8) NOT NULL
);

CREATE TABLE Financeiro_PlanoContas (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaTipo VARCHAR(1) NOT NULL DEFAULT 'D',
    Codigo VARCHAR(20) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    Ordem INT NOT NULL DEFAULT 0,
    Nivel INT NOT NULL DEFAULT 0,
    ParentId CHAR(36) NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    RegistroVersao BINARY(8) NOT NULL
);

CREATE VIEW Financeiro_PlanoContas_View AS
SELECT p.Id, p.ContaTipo, p.Codigo, p.Nome, p.Descricao, p.Ordem, p.Nivel, p.ParentId, p.Ativo
FROM Financeiro_PlanoContas p;

DELIMITER //

CREATE PROCEDURE Financeiro_CentrosCustos_Get(IN Id CHAR(36))
BEGIN
    SELECT c.Id, c.Nome, c.Codigo, c.Descricao, c.Ordem, c.Nivel, c.ParentId, c.Ativo, c.RegistroVersao
    FROM Financeiro_CentrosCustos c
    WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_CentrosCustos_Add(IN Id CHAR(36), IN Nome VARCHAR(50), IN Codigo VARCHAR(20),
    IN Descricao VARCHAR(255), IN Ordem INT, IN Nivel INT, IN ParentId CHAR(36), IN Ativo TINYINT(1),
    OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_CentrosCustos (Id, Nome, Codigo, Descricao, Ordem, Nivel, ParentId, Ativo, RegistroVersao)
    VALUES (Id, Nome, Codigo, Descricao, Ordem, Nivel, ParentId, Ativo, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_CentrosCustos_Update(IN Id CHAR(36), IN Nome VARCHAR(50), IN Codigo VARCHAR(20),
    IN Descricao VARCHAR(255), IN Ordem INT, IN Nivel INT, IN ParentId CHAR(36), IN Ativo TINYINT(1),
    IN RegistroVersao BINARY(8), OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_CentrosCustos c WHERE c.Id = Id AND c.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O centro de custo foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_CentrosCustos c
    SET c.Nome = Nome, c.Codigo = Codigo, c.Descricao = Descricao, c.Ordem = Ordem, c.Nivel = Nivel,
        c.ParentId = ParentId, c.Ativo = Ativo, c.RegistroVersao = NewRegistroVersao
    WHERE c.Id = Id;
END //

-- A contract's cost centre is in its fiscal data: CentroCusto looks for the contracts' key name, raised here.
CREATE PROCEDURE Financeiro_CentrosCustos_Delete(IN Id CHAR(36))
BEGIN
    IF EXISTS (SELECT 1 FROM Financeiro_ContratosDadosFiscais f WHERE f.CentroCustoId = Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_Contratos_Financeiro_CentrosCustos';
    END IF;
    DELETE c FROM Financeiro_CentrosCustos c WHERE c.Id = Id;
END //

-- Moves the cost centre to the first level (no parent, level 0, last in order); its descendants move up with it.
CREATE PROCEDURE Financeiro_CentrosCustos_Desvincular(IN Id CHAR(36))
BEGIN
    DECLARE nivelAnterior INT;
    SELECT c.Nivel INTO nivelAnterior FROM Financeiro_CentrosCustos c WHERE c.Id = Id;
    UPDATE Financeiro_CentrosCustos c
    JOIN (WITH RECURSIVE arvore AS (
              SELECT f.Id FROM Financeiro_CentrosCustos f WHERE f.ParentId = Id
              UNION ALL
              SELECT f.Id FROM Financeiro_CentrosCustos f JOIN arvore a ON f.ParentId = a.Id)
          SELECT arvore.Id FROM arvore) d ON d.Id = c.Id
    SET c.Nivel = c.Nivel - nivelAnterior;
    UPDATE Financeiro_CentrosCustos c
    SET c.Ordem = (SELECT COALESCE(MAX(r.Ordem), 0) + 1 FROM (SELECT * FROM Financeiro_CentrosCustos) r WHERE r.ParentId IS NULL),
        c.ParentId = NULL, c.Nivel = 0, c.RegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'))
    WHERE c.Id = Id;
END //

-- Numbers the children of ParentId (the first level when it is empty) 1, 2, 3... in the order of the named column.
CREATE PROCEDURE Financeiro_CentrosCustos_OrdenarGrupo(IN ParentId CHAR(36), IN ColunaOrdenacao VARCHAR(50))
BEGIN
    SET @ordem = 0;
    UPDATE Financeiro_CentrosCustos c
    SET c.Ordem = (@ordem := @ordem + 1), c.RegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'))
    WHERE COALESCE(c.ParentId, '00000000-0000-0000-0000-000000000000') = ParentId
    ORDER BY CASE ColunaOrdenacao WHEN 'Codigo' THEN c.Codigo WHEN 'Descricao' THEN c.Descricao ELSE c.Nome END;
END //

CREATE PROCEDURE Financeiro_PlanoContas_Get(IN Id CHAR(36))
BEGIN
    SELECT p.Id, p.ContaTipo, p.Codigo, p.Nome, p.Descricao, p.Ordem, p.Nivel, p.ParentId, p.RegistroVersao, p.Ativo
    FROM Financeiro_PlanoContas p
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_PlanoContas_Add(IN Id CHAR(36), IN ContaTipo VARCHAR(1), IN Codigo VARCHAR(20),
    IN Nome VARCHAR(50), IN Descricao VARCHAR(255), IN Ordem INT, IN Nivel INT, IN Ativo TINYINT(1),
    IN ParentId CHAR(36), OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_PlanoContas (Id, ContaTipo, Codigo, Nome, Descricao, Ordem, Nivel, ParentId, Ativo, RegistroVersao)
    VALUES (Id, ContaTipo, Codigo, Nome, Descricao, Ordem, Nivel, ParentId, Ativo, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_PlanoContas_Update(IN Id CHAR(36), IN ContaTipo VARCHAR(1), IN Codigo VARCHAR(20),
    IN Nome VARCHAR(50), IN Descricao VARCHAR(255), IN Ordem INT, IN Nivel INT, IN Ativo TINYINT(1),
    IN ParentId CHAR(36), IN RegistroVersao BINARY(8), OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_PlanoContas p WHERE p.Id = Id AND p.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O plano de conta foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_PlanoContas p
    SET p.ContaTipo = ContaTipo, p.Codigo = Codigo, p.Nome = Nome, p.Descricao = Descricao, p.Ordem = Ordem,
        p.Nivel = Nivel, p.ParentId = ParentId, p.Ativo = Ativo, p.RegistroVersao = NewRegistroVersao
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_PlanoContas_Delete(IN Id CHAR(36))
BEGIN
    DELETE p FROM Financeiro_PlanoContas p WHERE p.Id = Id;
END //

-- Moves the account to the first level (no parent, level 0, last in order); its descendants move up with it.
CREATE PROCEDURE Financeiro_PlanoContas_Desvincular(IN Id CHAR(36))
BEGIN
    DECLARE nivelAnterior INT;
    SELECT p.Nivel INTO nivelAnterior FROM Financeiro_PlanoContas p WHERE p.Id = Id;
    UPDATE Financeiro_PlanoContas p
    JOIN (WITH RECURSIVE arvore AS (
              SELECT f.Id FROM Financeiro_PlanoContas f WHERE f.ParentId = Id
              UNION ALL
              SELECT f.Id FROM Financeiro_PlanoContas f JOIN arvore a ON f.ParentId = a.Id)
          SELECT arvore.Id FROM arvore) d ON d.Id = p.Id
    SET p.Nivel = p.Nivel - nivelAnterior;
    UPDATE Financeiro_PlanoContas p
    SET p.Ordem = (SELECT COALESCE(MAX(r.Ordem), 0) + 1 FROM (SELECT * FROM Financeiro_PlanoContas) r WHERE r.ParentId IS NULL),
        p.ParentId = NULL, p.Nivel = 0, p.RegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'))
    WHERE p.Id = Id;
END //

-- Numbers the children of ParentId (the first level when it is empty) 1, 2, 3... in the order of the named column.
CREATE PROCEDURE Financeiro_PlanoContas_OrdenarGrupo(IN ParentId CHAR(36), IN ColunaOrdenacao VARCHAR(50))
BEGIN
    SET @ordem = 0;
    UPDATE Financeiro_PlanoContas p
    SET p.Ordem = (@ordem := @ordem + 1), p.RegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'))
    WHERE COALESCE(p.ParentId, '00000000-0000-0000-0000-000000000000') = ParentId
    ORDER BY CASE ColunaOrdenacao WHEN 'Codigo' THEN p.Codigo WHEN 'Descricao' THEN p.Descricao ELSE p.Nome END;
END //

DELIMITER ;
