-- The users (Usuario, UsuarioInfo, UsuarioAlterarSenha) and their settings: grid layouts (UsuarioAparencia), default
-- accounts (UsuarioDadoAdicional) and preferences.

CREATE TABLE Financeiro_Usuarios (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Perfil CHAR(36) NOT NULL,
    Nome VARCHAR(32) NOT NULL,
    NomeCompleto VARCHAR(64) NOT NULL,
    Email VARCHAR(64) NOT NULL DEFAULT '',
    Senha VARCHAR(255) NOT NULL,
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    DataCriacao DATETIME NOT NULL,
    UltimaVisita DATETIME NULL,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    ContadorLogin INT NOT NULL DEFAULT 0,
    CONSTRAINT IX_Usuarios_Nome UNIQUE (Nome)
);

CREATE TABLE Financeiro_UsuariosAparencia (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UsuarioId CHAR(36) NOT NULL,
    Grid VARCHAR(50) NOT NULL,
    Aparencia LONGBLOB NOT NULL,
    NomeVisao VARCHAR(255) NOT NULL DEFAULT '',
    UltimaVisaoSelecionada TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT FK_Financeiro_UsuariosAparencia_Financeiro_Usuarios FOREIGN KEY (UsuarioId) REFERENCES Financeiro_Usuarios (Id)
);

CREATE VIEW Financeiro_UsuariosAparencia_View AS
SELECT a.Id, a.UsuarioId, a.Grid, a.Aparencia, a.NomeVisao, a.UltimaVisaoSelecionada
FROM Financeiro_UsuariosAparencia a;

CREATE TABLE Financeiro_UsuariosDadosAdicionais (
    UsuarioId CHAR(36) NOT NULL PRIMARY KEY,
    PagamentoIdPadrao CHAR(36) NULL,
    RecebimentoIdPadrao CHAR(36) NULL,
    CobrancaIdPadrao CHAR(36) NULL,
    CONSTRAINT FK_Financeiro_UsuariosDadosAdicionais_Financeiro_Usuarios FOREIGN KEY (UsuarioId) REFERENCES Financeiro_Usuarios (Id) ON DELETE CASCADE
);

CREATE VIEW Financeiro_UsuariosDadosAdicionais_View AS
SELECT u.Id, d.UsuarioId, d.PagamentoIdPadrao, d.RecebimentoIdPadrao, d.CobrancaIdPadrao, u.GrupoGerencialId, u.Perfil,
       u.Nome, u.NomeCompleto, u.Email, u.Senha, u.Descricao, u.DataCriacao, u.UltimaVisita, u.Ativo, u.ContadorLogin
FROM Financeiro_UsuariosDadosAdicionais d
JOIN Financeiro_Usuarios u ON u.Id = d.UsuarioId;

CREATE TABLE Financeiro_UsuariosPreferencia (
    UsuarioId CHAR(36) NOT NULL PRIMARY KEY,
    CONSTRAINT FK_Financeiro_UsuariosPreferencia_Financeiro_Usuarios FOREIGN KEY (UsuarioId) REFERENCES Financeiro_Usuarios (Id) ON DELETE CASCADE
);

CREATE VIEW Financeiro_UsuariosPreferencia_View AS
SELECT p.UsuarioId
FROM Financeiro_UsuariosPreferencia p;

DELIMITER //

CREATE PROCEDURE Financeiro_Usuarios_Get(IN Id CHAR(36))
BEGIN
    SELECT u.Id, u.GrupoGerencialId, u.Perfil, u.Nome, u.NomeCompleto, u.Email, u.Senha, u.Descricao, u.DataCriacao,
           u.UltimaVisita, u.Ativo, u.ContadorLogin
    FROM Financeiro_Usuarios u
    WHERE u.Id = Id;
END //

CREATE PROCEDURE Financeiro_Usuarios_GetByLogin(IN Nome VARCHAR(32))
BEGIN
    SELECT u.Id, u.GrupoGerencialId, u.Perfil, u.Nome, u.NomeCompleto, u.Email, u.Senha, u.Descricao, u.DataCriacao,
           u.UltimaVisita, u.Ativo, u.ContadorLogin
    FROM Financeiro_Usuarios u
    WHERE u.Nome = Nome;
END //

CREATE PROCEDURE Financeiro_Usuarios_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Perfil CHAR(36),
    IN Nome VARCHAR(32), IN NomeCompleto VARCHAR(64), IN Email VARCHAR(64), IN Senha VARCHAR(255),
    IN Descricao VARCHAR(255), IN DataCriacao DATETIME, IN UltimaVisita DATETIME, IN Ativo TINYINT(1),
    IN ContadorLogin INT)
BEGIN
    INSERT INTO Financeiro_Usuarios (Id, GrupoGerencialId, Perfil, Nome, NomeCompleto, Email, Senha, Descricao,
        DataCriacao, UltimaVisita, Ativo, ContadorLogin)
    VALUES (Id, GrupoGerencialId, Perfil, Nome, NomeCompleto, Email, Senha, Descricao, DataCriacao, UltimaVisita, Ativo,
        ContadorLogin);
END //

-- An empty Senha keeps the stored password.
CREATE PROCEDURE Financeiro_Usuarios_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Perfil CHAR(36),
    IN Nome VARCHAR(32), IN NomeCompleto VARCHAR(64), IN Email VARCHAR(64), IN Senha VARCHAR(255),
    IN Descricao VARCHAR(255), IN DataCriacao DATETIME, IN UltimaVisita DATETIME, IN Ativo TINYINT(1),
    IN ContadorLogin INT)
BEGIN
    UPDATE Financeiro_Usuarios u
    SET u.GrupoGerencialId = GrupoGerencialId, u.Perfil = Perfil, u.Nome = Nome, u.NomeCompleto = NomeCompleto,
        u.Email = Email, u.Senha = IF(Senha = '', u.Senha, Senha), u.Descricao = Descricao, u.DataCriacao = DataCriacao,
        u.UltimaVisita = UltimaVisita, u.Ativo = Ativo, u.ContadorLogin = ContadorLogin
    WHERE u.Id = Id;
END //

CREATE PROCEDURE Financeiro_Usuarios_Delete(IN Id CHAR(36))
BEGIN
    DELETE u FROM Financeiro_Usuarios u WHERE u.Id = Id;
END //

CREATE PROCEDURE Financeiro_Usuarios_GetListValue()
BEGIN
    SELECT u.Id, u.NomeCompleto
    FROM Financeiro_Usuarios u
    ORDER BY u.NomeCompleto;
END //

-- The passwords arrive encoded; the current one must be the stored one.
CREATE PROCEDURE Financeiro_Usuarios_AlterarSenha(IN UsuarioId CHAR(36), IN SenhaAtual VARCHAR(255), IN NovaSenha VARCHAR(255))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_Usuarios u WHERE u.Id = UsuarioId AND u.Senha = SenhaAtual) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A senha atual não confere.';
    END IF;
    UPDATE Financeiro_Usuarios u SET u.Senha = NovaSenha WHERE u.Id = UsuarioId;
END //

CREATE PROCEDURE Financeiro_UsuariosAparencia_Get(IN Id CHAR(36))
BEGIN
    SELECT a.Id, a.UsuarioId, a.Grid, a.Aparencia, a.NomeVisao, a.UltimaVisaoSelecionada
    FROM Financeiro_UsuariosAparencia a
    WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_UsuariosAparencia_Add(IN Id CHAR(36), IN UsuarioId CHAR(36), IN Grid VARCHAR(50),
    IN Aparencia LONGBLOB, IN NomeVisao VARCHAR(255), IN UltimaVisaoSelecionada TINYINT(1))
BEGIN
    INSERT INTO Financeiro_UsuariosAparencia (Id, UsuarioId, Grid, Aparencia, NomeVisao, UltimaVisaoSelecionada)
    VALUES (Id, UsuarioId, Grid, Aparencia, NomeVisao, UltimaVisaoSelecionada);
END //

CREATE PROCEDURE Financeiro_UsuariosAparencia_Update(IN Id CHAR(36), IN UsuarioId CHAR(36), IN Grid VARCHAR(50),
    IN Aparencia LONGBLOB, IN NomeVisao VARCHAR(255), IN UltimaVisaoSelecionada TINYINT(1))
BEGIN
    UPDATE Financeiro_UsuariosAparencia a
    SET a.UsuarioId = UsuarioId, a.Grid = Grid, a.Aparencia = Aparencia, a.NomeVisao = NomeVisao,
        a.UltimaVisaoSelecionada = UltimaVisaoSelecionada
    WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_UsuariosAparencia_Delete(IN Id CHAR(36))
BEGIN
    DELETE a FROM Financeiro_UsuariosAparencia a WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_UsuariosDadosAdicionais_Get(IN UsuarioId CHAR(36))
BEGIN
    SELECT d.UsuarioId, d.PagamentoIdPadrao, d.RecebimentoIdPadrao, d.CobrancaIdPadrao
    FROM Financeiro_UsuariosDadosAdicionais d
    WHERE d.UsuarioId = UsuarioId;
END //

CREATE PROCEDURE Financeiro_UsuariosDadosAdicionais_Add(IN UsuarioId CHAR(36), IN PagamentoIdPadrao CHAR(36),
    IN RecebimentoIdPadrao CHAR(36), IN CobrancaIdPadrao CHAR(36))
BEGIN
    INSERT INTO Financeiro_UsuariosDadosAdicionais (UsuarioId, PagamentoIdPadrao, RecebimentoIdPadrao, CobrancaIdPadrao)
    VALUES (UsuarioId, PagamentoIdPadrao, RecebimentoIdPadrao, CobrancaIdPadrao);
END //

CREATE PROCEDURE Financeiro_UsuariosDadosAdicionais_Update(IN UsuarioId CHAR(36), IN PagamentoIdPadrao CHAR(36),
    IN RecebimentoIdPadrao CHAR(36), IN CobrancaIdPadrao CHAR(36))
BEGIN
    UPDATE Financeiro_UsuariosDadosAdicionais d
    SET d.PagamentoIdPadrao = PagamentoIdPadrao, d.RecebimentoIdPadrao = RecebimentoIdPadrao,
        d.CobrancaIdPadrao = CobrancaIdPadrao
    WHERE d.UsuarioId = UsuarioId;
END //

CREATE PROCEDURE Financeiro_UsuariosDadosAdicionais_Delete(IN UsuarioId CHAR(36))
BEGIN
    DELETE d FROM Financeiro_UsuariosDadosAdicionais d WHERE d.UsuarioId = UsuarioId;
END //

DELIMITER ;
