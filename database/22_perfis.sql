-- The user profiles (Perfil) and the permissions each profile holds (PerfilPermissaoList).

CREATE TABLE Financeiro_Perfis (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(20) NOT NULL,
    Observacao TEXT NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    Administrador TINYINT(1) NOT NULL DEFAULT 0
);

CREATE VIEW Financeiro_Perfis_View AS
SELECT p.Id, p.Nome, p.Observacao, p.Ativo, p.Administrador
FROM Financeiro_Perfis p;

CREATE TABLE Financeiro_PerfisPermissao (
    PerfilId CHAR(36) NOT NULL,
    Permissao VARCHAR(100) NOT NULL,
    InstanciaId CHAR(36) NULL,
    CONSTRAINT IX_Financeiro_PerfisPermissao UNIQUE (PerfilId, Permissao, InstanciaId),
    CONSTRAINT FK_Financeiro_PerfisPermissao_Financeiro_Perfis FOREIGN KEY (PerfilId) REFERENCES Financeiro_Perfis (Id) ON DELETE CASCADE
);

DELIMITER //

CREATE PROCEDURE Financeiro_Perfis_Get(IN Id CHAR(36))
BEGIN
    SELECT p.Id, p.Nome, p.Observacao, p.Ativo, p.Administrador
    FROM Financeiro_Perfis p
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_Perfis_Add(IN Id CHAR(36), IN Nome VARCHAR(20), IN Observacao TEXT, IN Ativo TINYINT(1),
    IN Administrador TINYINT(1))
BEGIN
    INSERT INTO Financeiro_Perfis (Id, Nome, Observacao, Ativo, Administrador)
    VALUES (Id, Nome, Observacao, Ativo, Administrador);
END //

CREATE PROCEDURE Financeiro_Perfis_Update(IN Id CHAR(36), IN Nome VARCHAR(20), IN Observacao TEXT, IN Ativo TINYINT(1),
    IN Administrador TINYINT(1))
BEGIN
    UPDATE Financeiro_Perfis p
    SET p.Nome = Nome, p.Observacao = Observacao, p.Ativo = Ativo, p.Administrador = Administrador
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_Perfis_Delete(IN Id CHAR(36))
BEGIN
    DELETE p FROM Financeiro_Perfis p WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_Perfis_GetList()
BEGIN
    SELECT p.Id, p.Nome, p.Administrador
    FROM Financeiro_Perfis p
    ORDER BY p.Nome;
END //

CREATE PROCEDURE Financeiro_PerfisPermissao_Get(IN PerfilId CHAR(36))
BEGIN
    SELECT pp.PerfilId, pp.Permissao, pp.InstanciaId
    FROM Financeiro_PerfisPermissao pp
    WHERE pp.PerfilId = PerfilId;
END //

CREATE PROCEDURE Financeiro_PerfisPermissao_Add(IN PerfilId CHAR(36), IN Permissao VARCHAR(100), IN InstanciaId CHAR(36))
BEGIN
    INSERT INTO Financeiro_PerfisPermissao (PerfilId, Permissao, InstanciaId)
    VALUES (PerfilId, Permissao, InstanciaId);
END //

CREATE PROCEDURE Financeiro_PerfisPermissao_Delete(IN PerfilId CHAR(36), IN Permissao VARCHAR(100), IN InstanciaId CHAR(36))
BEGIN
    DELETE pp FROM Financeiro_PerfisPermissao pp
    WHERE pp.PerfilId = PerfilId AND pp.Permissao = Permissao AND pp.InstanciaId <=> InstanciaId;
END //

DELIMITER ;
