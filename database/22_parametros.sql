-- The parameters of a management group (Parametro) and its default date windows (ParametroData).

CREATE TABLE Financeiro_Parametros (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    EmailCopiaOculta TINYINT(1) NOT NULL DEFAULT 0,
    TamanhoLogoBoleto INT NOT NULL DEFAULT 0,
    LarguraLogoBoleto INT NOT NULL DEFAULT 0,
    AlturaLogoBoleto INT NOT NULL DEFAULT 0,
    QuantidadeMaximaRegistrosGrid INT NOT NULL DEFAULT 0,
    DiasAlertaCertificadoVencido INT NOT NULL DEFAULT 0,
    ChamadoEmail VARCHAR(255) NULL,
    ChamadoSenha VARCHAR(255) NULL,
    ChamadoAtivo TINYINT(1) NOT NULL DEFAULT 0,
    UrlChamado VARCHAR(255) NULL,
    UrlChamadoComAutenticacao VARCHAR(255) NULL,
    UrlSuporteOnline VARCHAR(255) NULL,
    LimiteRegistrosAutoComplete INT NOT NULL DEFAULT 20,
    UltimaConsultaWebServiceDataHora VARCHAR(255) NULL,
    DiasLimiteUtilizacao VARCHAR(255) NULL,
    FinanceiroAcessoId CHAR(36) NULL,
    RegistrarLogSql TINYINT(1) NOT NULL DEFAULT 0,
    LimparLogSql TINYINT(1) NOT NULL DEFAULT 0,
    ValidadeLogSql INT NOT NULL DEFAULT 30,
    CONSTRAINT FK_Financeiro_Parametros_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE VIEW Financeiro_Parametros_View AS
SELECT p.Id, p.GrupoGerencialId, p.EmailCopiaOculta, p.TamanhoLogoBoleto, p.LarguraLogoBoleto, p.AlturaLogoBoleto,
       p.QuantidadeMaximaRegistrosGrid, p.DiasAlertaCertificadoVencido,
       p.UltimaConsultaWebServiceDataHora, p.DiasLimiteUtilizacao, p.RegistrarLogSql, p.LimparLogSql, p.ValidadeLogSql
FROM Financeiro_Parametros p;

CREATE TABLE Financeiro_ParametrosData (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Principal_GruposGerenciaisId CHAR(36) NOT NULL,
    PesquisaAvancadaLancamentoVencimentoInicial INT NOT NULL DEFAULT 0,
    PesquisaAvancadaLancamentoVencimentoFinal INT NOT NULL DEFAULT 0,
    MovimentacaoContaInicial INT NOT NULL DEFAULT 0,
    ListagemDeBoletoVencimentoInicial INT NOT NULL DEFAULT 0,
    ListagemDeArquivoBoletoInicial INT NOT NULL DEFAULT 0,
    ListagemDeNfseGeracaoRpsInicial INT NOT NULL DEFAULT 0,
    ListagemDeLotesRpsInicial INT NOT NULL DEFAULT 0,
    CONSTRAINT IX_Financeiro_ParametrosData_GrupoGerencialId UNIQUE (Principal_GruposGerenciaisId),
    CONSTRAINT FK_Financeiro_ParametrosData_Principal_GruposGerenciais FOREIGN KEY (Principal_GruposGerenciaisId) REFERENCES Principal_GruposGerenciais (Id)
);

CREATE VIEW Financeiro_ParametrosData_View AS
SELECT d.Id, d.Principal_GruposGerenciaisId, d.PesquisaAvancadaLancamentoVencimentoInicial,
       d.PesquisaAvancadaLancamentoVencimentoFinal, d.MovimentacaoContaInicial, d.ListagemDeBoletoVencimentoInicial,
       d.ListagemDeArquivoBoletoInicial, d.ListagemDeNfseGeracaoRpsInicial, d.ListagemDeLotesRpsInicial
FROM Financeiro_ParametrosData d;

DELIMITER //

CREATE PROCEDURE Financeiro_Parametros_Get(IN Id CHAR(36))
BEGIN
    SELECT p.Id, p.GrupoGerencialId, p.EmailCopiaOculta, p.TamanhoLogoBoleto, p.LarguraLogoBoleto, p.AlturaLogoBoleto,
           p.QuantidadeMaximaRegistrosGrid, p.DiasAlertaCertificadoVencido, p.ChamadoEmail, p.ChamadoSenha,
           p.ChamadoAtivo, p.UrlChamado, p.UrlChamadoComAutenticacao, p.UrlSuporteOnline, p.LimiteRegistrosAutoComplete,
           p.UltimaConsultaWebServiceDataHora, p.DiasLimiteUtilizacao, p.FinanceiroAcessoId, p.RegistrarLogSql,
           p.LimparLogSql, p.ValidadeLogSql
    FROM Financeiro_Parametros p
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_Parametros_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN EmailCopiaOculta TINYINT(1),
    IN TamanhoLogoBoleto INT, IN LarguraLogoBoleto INT, IN AlturaLogoBoleto INT, IN QuantidadeMaximaRegistrosGrid INT,
    IN DiasAlertaCertificadoVencido INT, IN ChamadoEmail VARCHAR(255), IN ChamadoSenha VARCHAR(255),
    IN ChamadoAtivo TINYINT(1), IN UrlChamado VARCHAR(255), IN UrlChamadoComAutenticacao VARCHAR(255),
    IN UrlSuporteOnline VARCHAR(255), IN LimiteRegistrosAutoComplete INT, IN UltimaConsultaWebServiceDataHora VARCHAR(255),
    IN DiasLimiteUtilizacao VARCHAR(255), IN FinanceiroAcessoId CHAR(36), IN RegistrarLogSql TINYINT(1),
    IN LimparLogSql TINYINT(1), IN ValidadeLogSql INT)
BEGIN
    INSERT INTO Financeiro_Parametros (Id, GrupoGerencialId, EmailCopiaOculta, TamanhoLogoBoleto, LarguraLogoBoleto,
        AlturaLogoBoleto, QuantidadeMaximaRegistrosGrid, DiasAlertaCertificadoVencido, ChamadoEmail, ChamadoSenha,
        ChamadoAtivo, UrlChamado, UrlChamadoComAutenticacao, UrlSuporteOnline, LimiteRegistrosAutoComplete,
        UltimaConsultaWebServiceDataHora, DiasLimiteUtilizacao, FinanceiroAcessoId, RegistrarLogSql, LimparLogSql,
        ValidadeLogSql)
    VALUES (Id, GrupoGerencialId, EmailCopiaOculta, TamanhoLogoBoleto, LarguraLogoBoleto, AlturaLogoBoleto,
        QuantidadeMaximaRegistrosGrid, DiasAlertaCertificadoVencido, ChamadoEmail, ChamadoSenha, ChamadoAtivo, UrlChamado,
        UrlChamadoComAutenticacao, UrlSuporteOnline, LimiteRegistrosAutoComplete, UltimaConsultaWebServiceDataHora,
        DiasLimiteUtilizacao, FinanceiroAcessoId, RegistrarLogSql, LimparLogSql, ValidadeLogSql);
END //

CREATE PROCEDURE Financeiro_Parametros_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN EmailCopiaOculta TINYINT(1),
    IN TamanhoLogoBoleto INT, IN LarguraLogoBoleto INT, IN AlturaLogoBoleto INT, IN QuantidadeMaximaRegistrosGrid INT,
    IN DiasAlertaCertificadoVencido INT, IN ChamadoEmail VARCHAR(255), IN ChamadoSenha VARCHAR(255),
    IN ChamadoAtivo TINYINT(1), IN UrlChamado VARCHAR(255), IN UrlChamadoComAutenticacao VARCHAR(255),
    IN UrlSuporteOnline VARCHAR(255), IN LimiteRegistrosAutoComplete INT, IN UltimaConsultaWebServiceDataHora VARCHAR(255),
    IN DiasLimiteUtilizacao VARCHAR(255), IN FinanceiroAcessoId CHAR(36), IN RegistrarLogSql TINYINT(1),
    IN LimparLogSql TINYINT(1), IN ValidadeLogSql INT)
BEGIN
    UPDATE Financeiro_Parametros p
    SET p.GrupoGerencialId = GrupoGerencialId, p.EmailCopiaOculta = EmailCopiaOculta,
        p.TamanhoLogoBoleto = TamanhoLogoBoleto, p.LarguraLogoBoleto = LarguraLogoBoleto,
        p.AlturaLogoBoleto = AlturaLogoBoleto, p.QuantidadeMaximaRegistrosGrid = QuantidadeMaximaRegistrosGrid,
        p.DiasAlertaCertificadoVencido = DiasAlertaCertificadoVencido, p.ChamadoEmail = ChamadoEmail,
        p.ChamadoSenha = ChamadoSenha, p.ChamadoAtivo = ChamadoAtivo, p.UrlChamado = UrlChamado,
        p.UrlChamadoComAutenticacao = UrlChamadoComAutenticacao, p.UrlSuporteOnline = UrlSuporteOnline,
        p.LimiteRegistrosAutoComplete = LimiteRegistrosAutoComplete,
        p.UltimaConsultaWebServiceDataHora = UltimaConsultaWebServiceDataHora,
        p.DiasLimiteUtilizacao = DiasLimiteUtilizacao, p.FinanceiroAcessoId = FinanceiroAcessoId,
        p.RegistrarLogSql = RegistrarLogSql, p.LimparLogSql = LimparLogSql, p.ValidadeLogSql = ValidadeLogSql
    WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_Parametros_Delete(IN Id CHAR(36))
BEGIN
    DELETE p FROM Financeiro_Parametros p WHERE p.Id = Id;
END //

CREATE PROCEDURE Financeiro_ParametrosData_Get(IN Id CHAR(36))
BEGIN
    SELECT d.Id, d.Principal_GruposGerenciaisId, d.PesquisaAvancadaLancamentoVencimentoInicial,
           d.PesquisaAvancadaLancamentoVencimentoFinal, d.MovimentacaoContaInicial, d.ListagemDeBoletoVencimentoInicial,
           d.ListagemDeArquivoBoletoInicial, d.ListagemDeNfseGeracaoRpsInicial, d.ListagemDeLotesRpsInicial
    FROM Financeiro_ParametrosData d
    WHERE d.Id = Id;
END //

CREATE PROCEDURE Financeiro_ParametrosData_Add(IN Id CHAR(36), IN Principal_GruposGerenciaisId CHAR(36),
    IN PesquisaAvancadaLancamentoVencimentoInicial INT, IN PesquisaAvancadaLancamentoVencimentoFinal INT,
    IN MovimentacaoContaInicial INT, IN ListagemDeBoletoVencimentoInicial INT, IN ListagemDeArquivoBoletoInicial INT,
    IN ListagemDeNfseGeracaoRpsInicial INT, IN ListagemDeLotesRpsInicial INT)
BEGIN
    INSERT INTO Financeiro_ParametrosData (Id, Principal_GruposGerenciaisId, PesquisaAvancadaLancamentoVencimentoInicial,
        PesquisaAvancadaLancamentoVencimentoFinal, MovimentacaoContaInicial, ListagemDeBoletoVencimentoInicial,
        ListagemDeArquivoBoletoInicial, ListagemDeNfseGeracaoRpsInicial, ListagemDeLotesRpsInicial)
    VALUES (Id, Principal_GruposGerenciaisId, PesquisaAvancadaLancamentoVencimentoInicial,
        PesquisaAvancadaLancamentoVencimentoFinal, MovimentacaoContaInicial, ListagemDeBoletoVencimentoInicial,
        ListagemDeArquivoBoletoInicial, ListagemDeNfseGeracaoRpsInicial, ListagemDeLotesRpsInicial);
END //

CREATE PROCEDURE Financeiro_ParametrosData_Update(IN Id CHAR(36), IN Principal_GruposGerenciaisId CHAR(36),
    IN PesquisaAvancadaLancamentoVencimentoInicial INT, IN PesquisaAvancadaLancamentoVencimentoFinal INT,
    IN MovimentacaoContaInicial INT, IN ListagemDeBoletoVencimentoInicial INT, IN ListagemDeArquivoBoletoInicial INT,
    IN ListagemDeNfseGeracaoRpsInicial INT, IN ListagemDeLotesRpsInicial INT)
BEGIN
    UPDATE Financeiro_ParametrosData d
    SET d.Principal_GruposGerenciaisId = Principal_GruposGerenciaisId,
        d.PesquisaAvancadaLancamentoVencimentoInicial = PesquisaAvancadaLancamentoVencimentoInicial,
        d.PesquisaAvancadaLancamentoVencimentoFinal = PesquisaAvancadaLancamentoVencimentoFinal,
        d.MovimentacaoContaInicial = MovimentacaoContaInicial,
        d.ListagemDeBoletoVencimentoInicial = ListagemDeBoletoVencimentoInicial,
        d.ListagemDeArquivoBoletoInicial = ListagemDeArquivoBoletoInicial,
        d.ListagemDeNfseGeracaoRpsInicial = ListagemDeNfseGeracaoRpsInicial,
        d.ListagemDeLotesRpsInicial = ListagemDeLotesRpsInicial
    WHERE d.Id = Id;
END //

CREATE PROCEDURE Financeiro_ParametrosData_Delete(IN Id CHAR(36))
BEGIN
    DELETE d FROM Financeiro_ParametrosData d WHERE d.Id = Id;
END //

DELIMITER ;
