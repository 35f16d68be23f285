-- The event log (Evento).

CREATE TABLE Financeiro_Eventos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UnidadeOrganizacionalId CHAR(36) NOT NULL,
    ComputadorOrigem VARCHAR(50) NOT NULL,
    DataHoraOcorrencia DATETIME NOT NULL,
    Descricao TEXT NOT NULL,
    Exception VARCHAR(50) NOT NULL,
    Metodo VARCHAR(50) NOT NULL,
    Operacao VARCHAR(50) NOT NULL,
    StackTrace TEXT NOT NULL,
    Tela VARCHAR(50) NOT NULL,
    Tipo VARCHAR(50) NOT NULL,
    Xml TEXT NULL,
    UsuarioLogado VARCHAR(50) NOT NULL,
    NomeAplicacao VARCHAR(50) NOT NULL,
    VersaoAplicacao VARCHAR(50) NOT NULL,
    VersaoBanco VARCHAR(50) NOT NULL,
    VersaoBancoHistoricos VARCHAR(50) NOT NULL
);

DELIMITER //

CREATE PROCEDURE Financeiro_Eventos_Get(IN Id CHAR(36))
BEGIN
    SELECT e.Id, e.UnidadeOrganizacionalId, e.ComputadorOrigem, e.DataHoraOcorrencia, e.Descricao, e.Exception,
           e.Metodo, e.Operacao, e.StackTrace, e.Tela, e.Tipo, e.Xml, e.UsuarioLogado, e.NomeAplicacao,
           e.VersaoAplicacao, e.VersaoBanco, e.VersaoBancoHistoricos
    FROM Financeiro_Eventos e
    WHERE e.Id = Id;
END //

CREATE PROCEDURE Financeiro_Eventos_Add(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36),
    IN ComputadorOrigem VARCHAR(50), IN DataHoraOcorrencia DATETIME, IN Descricao TEXT, IN Exception VARCHAR(50),
    IN Metodo VARCHAR(50), IN Operacao VARCHAR(50), IN StackTrace TEXT, IN Tela VARCHAR(50), IN Tipo VARCHAR(50),
    IN Xml TEXT, IN UsuarioLogado VARCHAR(50), IN NomeAplicacao VARCHAR(50), IN VersaoAplicacao VARCHAR(50),
    IN VersaoBanco VARCHAR(50), IN VersaoBancoHistoricos VARCHAR(50))
BEGIN
    INSERT INTO Financeiro_Eventos (Id, UnidadeOrganizacionalId, ComputadorOrigem, DataHoraOcorrencia, Descricao,
        Exception, Metodo, Operacao, StackTrace, Tela, Tipo, Xml, UsuarioLogado, NomeAplicacao, VersaoAplicacao,
        VersaoBanco, VersaoBancoHistoricos)
    VALUES (Id, UnidadeOrganizacionalId, ComputadorOrigem, DataHoraOcorrencia, Descricao, Exception, Metodo, Operacao,
        StackTrace, Tela, Tipo, Xml, UsuarioLogado, NomeAplicacao, VersaoAplicacao, VersaoBanco, VersaoBancoHistoricos);
END //

CREATE PROCEDURE Financeiro_Eventos_Update(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36),
    IN ComputadorOrigem VARCHAR(50), IN DataHoraOcorrencia DATETIME, IN Descricao TEXT, IN Exception VARCHAR(50),
    IN Metodo VARCHAR(50), IN Operacao VARCHAR(50), IN StackTrace TEXT, IN Tela VARCHAR(50), IN Tipo VARCHAR(50),
    IN Xml TEXT, IN UsuarioLogado VARCHAR(50), IN NomeAplicacao VARCHAR(50), IN VersaoAplicacao VARCHAR(50),
    IN VersaoBanco VARCHAR(50), IN VersaoBancoHistoricos VARCHAR(50))
BEGIN
    UPDATE Financeiro_Eventos e
    SET e.UnidadeOrganizacionalId = UnidadeOrganizacionalId, e.ComputadorOrigem = ComputadorOrigem,
        e.DataHoraOcorrencia = DataHoraOcorrencia, e.Descricao = Descricao, e.Exception = Exception,
        e.Metodo = Metodo, e.Operacao = Operacao, e.StackTrace = StackTrace, e.Tela = Tela, e.Tipo = Tipo,
        e.Xml = Xml, e.UsuarioLogado = UsuarioLogado, e.NomeAplicacao = NomeAplicacao,
        e.VersaoAplicacao = VersaoAplicacao, e.VersaoBanco = VersaoBanco, e.VersaoBancoHistoricos = VersaoBancoHistoricos
    WHERE e.Id = Id;
END //

CREATE PROCEDURE Financeiro_Eventos_Delete(IN Id CHAR(36))
BEGIN
    DELETE e FROM Financeiro_Eventos e WHERE e.Id = Id;
END //

DELIMITER ;
