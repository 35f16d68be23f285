-- E-mail templates (MensagemEmail), access points (Acessos), management-group data (GrupoGerencialDadoAdicional) and
-- application versions (Versao), with the views that their lists read.

CREATE TABLE Financeiro_Mensagens (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    Assunto VARCHAR(255) NOT NULL,
    Descricao TEXT NOT NULL,
    AnexarBoleto TINYINT(1) NOT NULL DEFAULT 0,
    AnexarNotaFiscal TINYINT(1) NOT NULL DEFAULT 0,
    AnexarResumoCobranca TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT IX_Financeiro_Mensagens_GrupoGerencial_Nome UNIQUE (GrupoGerencialId, Nome),
    CONSTRAINT FK_Financeiro_Mensagens_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE VIEW Financeiro_Mensagens_View AS
SELECT m.Id, m.GrupoGerencialId, m.Nome, m.Assunto, m.Descricao, m.AnexarBoleto, m.AnexarNotaFiscal, m.AnexarResumoCobranca
FROM Financeiro_Mensagens m;

-- Situacao 1: active access point. Prioridade orders the list.
CREATE TABLE Financeiro_Acessos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Local VARCHAR(50) NOT NULL DEFAULT '',
    Endereco VARCHAR(255) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    Prioridade TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Situacao TINYINT UNSIGNED NOT NULL DEFAULT 1
);

CREATE VIEW Financeiro_Acessos_View AS
SELECT a.Id, a.Local, a.Endereco, a.Nome, a.Prioridade, a.Situacao
FROM Financeiro_Acessos a;

CREATE TABLE Financeiro_GruposGerenciaisDadosAdicionais (
    GrupoGerencialId CHAR(36) NOT NULL PRIMARY KEY,
    FinanceiroConfigurado TINYINT(1) NOT NULL DEFAULT 0
);

-- Every management group, with its financial data when it has some.
CREATE VIEW Financeiro_GruposGerenciaisDadosAdicionais_View AS
SELECT g.Id, COALESCE(d.FinanceiroConfigurado, 0) AS FinanceiroConfigurado, g.Nome, g.Observacao, g.ResponsavelNome,
       g.ResponsavelTelefoneDDD, g.ResponsavelTelefone, g.NomeIdentificacaoRapida
FROM Principal_GruposGerenciais g
LEFT JOIN Financeiro_GruposGerenciaisDadosAdicionais d ON d.GrupoGerencialId = g.Id;

CREATE TABLE Financeiro_Versoes (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UnidadeOrganizacionalId CHAR(36) NOT NULL,
    VersaoAplicacao VARCHAR(15) NOT NULL,
    AtualizadoDataHora DATETIME NOT NULL,
    AtualizadoNomeMaquina VARCHAR(255) NOT NULL,
    LinkDownloadAplicacao VARCHAR(255) NOT NULL,
    MajorVersion INT NOT NULL DEFAULT 0,
    MinorVersion INT NOT NULL DEFAULT 0,
    BuildNumber INT NOT NULL DEFAULT 0,
    RevisionVersion INT NOT NULL DEFAULT 0
);

CREATE VIEW Financeiro_Versoes_View AS
SELECT v.Id, v.UnidadeOrganizacionalId, v.VersaoAplicacao, v.AtualizadoDataHora, v.AtualizadoNomeMaquina,
       v.LinkDownloadAplicacao, v.MajorVersion, v.MinorVersion, v.BuildNumber, v.RevisionVersion
FROM Financeiro_Versoes v;

DELIMITER //

CREATE PROCEDURE Financeiro_Mensagens_Get(IN Id CHAR(36))
BEGIN
    SELECT m.Id, m.GrupoGerencialId, m.Nome, m.Assunto, m.Descricao, m.AnexarBoleto, m.AnexarNotaFiscal,
           m.AnexarResumoCobranca
    FROM Financeiro_Mensagens m
    WHERE m.Id = Id;
END //

CREATE PROCEDURE Financeiro_Mensagens_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Nome VARCHAR(50),
    IN Assunto VARCHAR(255), IN Descricao TEXT, IN AnexarBoleto TINYINT(1), IN AnexarNotaFiscal TINYINT(1),
    IN AnexarResumoCobranca TINYINT(1))
BEGIN
    INSERT INTO Financeiro_Mensagens (Id, GrupoGerencialId, Nome, Assunto, Descricao, AnexarBoleto, AnexarNotaFiscal,
        AnexarResumoCobranca)
    VALUES (Id, GrupoGerencialId, Nome, Assunto, Descricao, AnexarBoleto, AnexarNotaFiscal, AnexarResumoCobranca);
END //

CREATE PROCEDURE Financeiro_Mensagens_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Nome VARCHAR(50),
    IN Assunto VARCHAR(255), IN Descricao TEXT, IN AnexarBoleto TINYINT(1), IN AnexarNotaFiscal TINYINT(1),
    IN AnexarResumoCobranca TINYINT(1))
BEGIN
    UPDATE Financeiro_Mensagens m
    SET m.GrupoGerencialId = GrupoGerencialId, m.Nome = Nome, m.Assunto = Assunto, m.Descricao = Descricao,
        m.AnexarBoleto = AnexarBoleto, m.AnexarNotaFiscal = AnexarNotaFiscal, m.AnexarResumoCobranca = AnexarResumoCobranca
    WHERE m.Id = Id;
END //

CREATE PROCEDURE Financeiro_Mensagens_Delete(IN Id CHAR(36))
BEGIN
    DELETE m FROM Financeiro_Mensagens m WHERE m.Id = Id;
END //

CREATE PROCEDURE Financeiro_GruposGerenciaisDadosAdicionais_Get(IN GrupoGerencialId CHAR(36))
BEGIN
    SELECT d.GrupoGerencialId, d.FinanceiroConfigurado
    FROM Financeiro_GruposGerenciaisDadosAdicionais d
    WHERE d.GrupoGerencialId = GrupoGerencialId;
END //

CREATE PROCEDURE Financeiro_GruposGerenciaisDadosAdicionais_Add(IN GrupoGerencialId CHAR(36),
    IN FinanceiroConfigurado TINYINT(1))
BEGIN
    INSERT INTO Financeiro_GruposGerenciaisDadosAdicionais (GrupoGerencialId, FinanceiroConfigurado)
    VALUES (GrupoGerencialId, FinanceiroConfigurado);
END //

CREATE PROCEDURE Financeiro_GruposGerenciaisDadosAdicionais_Update(IN GrupoGerencialId CHAR(36),
    IN FinanceiroConfigurado TINYINT(1))
BEGIN
    UPDATE Financeiro_GruposGerenciaisDadosAdicionais d
    SET d.FinanceiroConfigurado = FinanceiroConfigurado
    WHERE d.GrupoGerencialId = GrupoGerencialId;
END //

CREATE PROCEDURE Financeiro_GruposGerenciaisDadosAdicionais_Delete(IN GrupoGerencialId CHAR(36))
BEGIN
    DELETE d FROM Financeiro_GruposGerenciaisDadosAdicionais d WHERE d.GrupoGerencialId = GrupoGerencialId;
END //

CREATE PROCEDURE Financeiro_Versoes_Get(IN Id CHAR(36))
BEGIN
    SELECT v.Id, v.UnidadeOrganizacionalId, v.VersaoAplicacao, v.AtualizadoDataHora, v.AtualizadoNomeMaquina,
           v.LinkDownloadAplicacao, v.MajorVersion, v.MinorVersion, v.BuildNumber, v.RevisionVersion
    FROM Financeiro_Versoes v
    WHERE v.Id = Id;
END //

CREATE PROCEDURE Financeiro_Versoes_Add(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36),
    IN VersaoAplicacao VARCHAR(15), IN AtualizadoDataHora DATETIME, IN AtualizadoNomeMaquina VARCHAR(255),
    IN LinkDownloadAplicacao VARCHAR(255), IN MajorVersion INT, IN MinorVersion INT, IN BuildNumber INT,
    IN RevisionVersion INT)
BEGIN
    INSERT INTO Financeiro_Versoes (Id, UnidadeOrganizacionalId, VersaoAplicacao, AtualizadoDataHora,
        AtualizadoNomeMaquina, LinkDownloadAplicacao, MajorVersion, MinorVersion, BuildNumber, RevisionVersion)
    VALUES (Id, UnidadeOrganizacionalId, VersaoAplicacao, AtualizadoDataHora, AtualizadoNomeMaquina,
        LinkDownloadAplicacao, MajorVersion, MinorVersion, BuildNumber, RevisionVersion);
END //

CREATE PROCEDURE Financeiro_Versoes_Update(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36),
    IN VersaoAplicacao VARCHAR(15), IN AtualizadoDataHora DATETIME, IN AtualizadoNomeMaquina VARCHAR(255),
    IN LinkDownloadAplicacao VARCHAR(255), IN MajorVersion INT, IN MinorVersion INT, IN BuildNumber INT,
    IN RevisionVersion INT)
BEGIN
    UPDATE Financeiro_Versoes v
    SET v.UnidadeOrganizacionalId = UnidadeOrganizacionalId, v.VersaoAplicacao = VersaoAplicacao,
        v.AtualizadoDataHora = AtualizadoDataHora, v.AtualizadoNomeMaquina = AtualizadoNomeMaquina,
        v.LinkDownloadAplicacao = LinkDownloadAplicacao, v.MajorVersion = MajorVersion, v.MinorVersion = MinorVersion,
        v.BuildNumber = BuildNumber, v.RevisionVersion = RevisionVersion
    WHERE v.Id = Id;
END //

CREATE PROCEDURE Financeiro_Versoes_Delete(IN Id CHAR(36))
BEGIN
    DELETE v FROM Financeiro_Versoes v WHERE v.Id = Id;
END //

DELIMITER ;
