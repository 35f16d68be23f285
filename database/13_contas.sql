-- Accounts (Conta): bank and cash accounts with their boleto settings, the account views, the per-account
-- collection fees (ContaCobranca), the banks' occurrence codes (BancoCobranca) and the boleto remittance numbers
-- (BoletoRemessa). The balance reads Financeiro_Lancamentos (15_lancamentos.sql) when it runs.

CREATE TABLE Financeiro_Contas (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UnidadeOrganizacionalId CHAR(36) NOT NULL,
    AberturaData DATETIME NULL,
    ContaTipo VARCHAR(2) NOT NULL,
    ContaNome VARCHAR(100) NOT NULL,
    BancoCodigo INT NOT NULL DEFAULT 0,
    BancoNome VARCHAR(72) NOT NULL DEFAULT '',
    Agencia VARCHAR(20) NOT NULL DEFAULT '',
    AgenciaDV VARCHAR(1) NOT NULL DEFAULT '',
    ContaNumero VARCHAR(20) NOT NULL DEFAULT '',
    ContaDV VARCHAR(1) NOT NULL DEFAULT '',
    Carteira VARCHAR(6) NOT NULL DEFAULT '',
    CodigoCedente VARCHAR(20) NOT NULL DEFAULT '',
    InicioNossoNumero BIGINT NULL,
    FimNossoNumero BIGINT NULL,
    Especie VARCHAR(20) NOT NULL DEFAULT '',
    Moeda VARCHAR(20) NOT NULL DEFAULT '',
    DiasLimiteDesconto INT NOT NULL DEFAULT 0,
    DiasVencimento INT NOT NULL DEFAULT 0,
    DiasBaixaDevolucao INT NOT NULL DEFAULT 0,
    DiasProtesto INT NOT NULL DEFAULT 0,
    PercentualDesconto DECIMAL(18,4) NOT NULL DEFAULT 0,
    PercentualMultaAtraso DECIMAL(18,4) NOT NULL DEFAULT 0,
    PercentualJurosDiaAtraso DECIMAL(18,4) NOT NULL DEFAULT 0,
    InstrucaoCobranca1 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucaoCobranca2 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucaoCobranca3 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucoesCaixa VARCHAR(255) NOT NULL DEFAULT '',
    MensagemReciboSacado VARCHAR(255) NOT NULL DEFAULT '',
    PastaArquivoRemessa VARCHAR(255) NOT NULL DEFAULT '',
    PastaArquivoRetorno VARCHAR(255) NOT NULL DEFAULT '',
    AgenciaEndereco VARCHAR(255) NOT NULL DEFAULT '',
    AgenciaCEP VARCHAR(9) NOT NULL DEFAULT '',
    AgenciaBairro VARCHAR(72) NOT NULL DEFAULT '',
    AgenciaMunicipio VARCHAR(72) NOT NULL DEFAULT '',
    AgenciaUF VARCHAR(2) NOT NULL DEFAULT '',
    AgenciaGerente VARCHAR(50) NOT NULL DEFAULT '',
    AgenciaTelefone VARCHAR(20) NOT NULL DEFAULT '',
    AgenciaFax VARCHAR(20) NOT NULL DEFAULT '',
    AgenciaObservacao TEXT NOT NULL,
    ChequeEspecialLimite DECIMAL(18,2) NOT NULL DEFAULT 0,
    ChequeEspecialJuros DECIMAL(18,4) NOT NULL DEFAULT 0,
    DescontoLimite DECIMAL(18,2) NOT NULL DEFAULT 0,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    Observacoes TEXT NOT NULL,
    ParentId CHAR(36) NULL,
    Ordem INT NOT NULL DEFAULT 0,
    Nivel INT NOT NULL DEFAULT 0,
    CodigoConvenio VARCHAR(20) NOT NULL DEFAULT '',
    Cnab INT NOT NULL DEFAULT 0,
    LancarTarifaAutomaticamente TINYINT(1) NOT NULL DEFAULT 0,
    EmiteBoleto TINYINT(1) NOT NULL DEFAULT 0,
    EmiteCheque TINYINT(1) NOT NULL DEFAULT 0,
    DescricaoPadraoTarifa VARCHAR(255) NOT NULL DEFAULT '',
    CopiarDescricaoRPS TINYINT(1) NOT NULL DEFAULT 0,
    Aceite TINYINT(1) NOT NULL DEFAULT 0,
    ContaPagamentoEstornoId CHAR(36) NULL,
    GerarBoletoAutomaticamente TINYINT(1) NOT NULL DEFAULT 0,
    Posto VARCHAR(2) NULL,
    CopiarNrNfseParaNrDocumento TINYINT(1) NOT NULL DEFAULT 0,
    EnviarProtesto TINYINT(1) NOT NULL DEFAULT 0,
    PermitirReutilizarNrDocumento TINYINT(1) NOT NULL DEFAULT 0,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT FK_Financeiro_Contas_Principal_UnidadesOrganizacionais FOREIGN KEY (UnidadeOrganizacionalId) REFERENCES Principal_UnidadesOrganizacionais (Id)
);

CREATE TABLE Financeiro_BoletosRemessas (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Sequencia INT NOT NULL AUTO_INCREMENT UNIQUE,
    ContaId CHAR(36) NOT NULL,
    RemessaNumero INT NOT NULL,
    Status INT NOT NULL,
    DataHora DATETIME NULL,
    CONSTRAINT FK_Financeiro_BoletosRemessas_Financeiro_Contas FOREIGN KEY (ContaId) REFERENCES Financeiro_Contas (Id)
);

CREATE TABLE Financeiro_BancosCobranca (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    BancoCodigo INT NOT NULL DEFAULT 0,
    OcorrenciaCodigo VARCHAR(3) NOT NULL,
    MotivoCodigo VARCHAR(3) NOT NULL DEFAULT '',
    Descricao VARCHAR(100) NOT NULL
);

CREATE TABLE Financeiro_ContasCobranca (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaId CHAR(36) NOT NULL,
    OcorrenciaCodigo VARCHAR(3) NOT NULL,
    MotivoCodigo VARCHAR(3) NOT NULL DEFAULT '',
    Descricao VARCHAR(100) NOT NULL,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    PlanoContaId CHAR(36) NULL,
    CONSTRAINT FK_Financeiro_ContasCobranca_Financeiro_Contas FOREIGN KEY (ContaId) REFERENCES Financeiro_Contas (Id)
);

DELIMITER //

-- The balance of the account at the end of the day: credits less debits of its entries not deleted.
CREATE FUNCTION Financeiro_Contas_SaldoNaData(ContaId CHAR(36), DataReferencia DATETIME) RETURNS DECIMAL(18,2)
READS SQL DATA
BEGIN
    RETURN (SELECT COALESCE(SUM(CASE l.LancamentoTipo WHEN 'C' THEN l.Valor WHEN 'D' THEN -l.Valor ELSE 0 END), 0)
            FROM Financeiro_Lancamentos l
            WHERE l.ContaControleId = ContaId AND l.Excluido = 0 AND DATE(l.Data) <= DATE(DataReferencia));
END //

DELIMITER ;

CREATE VIEW Financeiro_Contas_View AS
SELECT c.*, u.NomeRazaoSocial AS UnidadeOrganizacionalNome, u.NomeRazaoSocial AS UnidadeOrganizacionalNomeRazaoSocial,
       u.NomeIdentificacaoRapida AS UnidadeOrganizacionalNomeIdentificacaoRapida, u.GrupoGerencialId,
       Financeiro_Contas_SaldoNaData(c.Id, CURDATE()) AS Saldo
FROM Financeiro_Contas c
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId;

CREATE VIEW Financeiro_Contas_Consulta_View AS
SELECT c.Id, c.UnidadeOrganizacionalId, u.NomeRazaoSocial AS UnidadeOrganizacionalNomeRazaoSocial,
       u.NomeIdentificacaoRapida AS UnidadeOrganizacionalNomeIdentificacaoRapida,
       u.NomeFantasia AS UnidadeOrganizacionalNomeFantasia, c.ContaTipo, c.ContaNome, c.Ordem, c.Nivel, c.Ativo,
       u.GrupoGerencialId, c.EmiteBoleto
FROM Financeiro_Contas c
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId;

CREATE VIEW Financeiro_BancosCobranca_View AS
SELECT b.Id, b.BancoCodigo, b.OcorrenciaCodigo, b.MotivoCodigo, b.Descricao
FROM Financeiro_BancosCobranca b;

CREATE VIEW Financeiro_ContasCobranca_View AS
SELECT cc.Id, cc.ContaId, cc.OcorrenciaCodigo, cc.MotivoCodigo, cc.Descricao, cc.ValorUnitario, cc.PlanoContaId,
       pc.Nome AS PlanoContaNome
FROM Financeiro_ContasCobranca cc
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = cc.PlanoContaId;

DELIMITER //

CREATE PROCEDURE Financeiro_Contas_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Financeiro_Contas_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Financeiro_Contas_Add(
    IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36), IN AberturaData DATETIME, IN ContaTipo VARCHAR(2),
    IN ContaNome VARCHAR(100), IN BancoCodigo INT, IN BancoNome VARCHAR(72), IN Agencia VARCHAR(20),
    IN AgenciaDV VARCHAR(1), IN ContaNumero VARCHAR(20), IN ContaDV VARCHAR(1), IN Carteira VARCHAR(6),
    IN CodigoCedente VARCHAR(20), IN InicioNossoNumero BIGINT, IN FimNossoNumero BIGINT, IN Especie VARCHAR(20),
    IN Moeda VARCHAR(20), IN DiasLimiteDesconto INT, IN DiasVencimento INT, IN DiasBaixaDevolucao INT,
    IN DiasProtesto INT, IN PercentualDesconto DECIMAL(18,4), IN PercentualMultaAtraso DECIMAL(18,4),
    IN PercentualJurosDiaAtraso DECIMAL(18,4), IN InstrucaoCobranca1 VARCHAR(255),
    IN InstrucaoCobranca2 VARCHAR(255), IN InstrucaoCobranca3 VARCHAR(255), IN InstrucoesCaixa VARCHAR(255),
    IN MensagemReciboSacado VARCHAR(255), IN PastaArquivoRemessa VARCHAR(255), IN PastaArquivoRetorno VARCHAR(255),
    IN AgenciaEndereco VARCHAR(255), IN AgenciaCEP VARCHAR(9), IN AgenciaBairro VARCHAR(72),
    IN AgenciaMunicipio VARCHAR(72), IN AgenciaUF VARCHAR(2), IN AgenciaGerente VARCHAR(50),
    IN AgenciaTelefone VARCHAR(20), IN AgenciaFax VARCHAR(20), IN AgenciaObservacao TEXT,
    IN ChequeEspecialLimite DECIMAL(18,2), IN ChequeEspecialJuros DECIMAL(18,4), IN DescontoLimite DECIMAL(18,2),
    IN Ativo TINYINT(1), IN Observacoes TEXT, IN ParentId CHAR(36), IN Ordem INT, IN Nivel INT,
    IN CodigoConvenio VARCHAR(20), IN Cnab INT, IN LancarTarifaAutomaticamente TINYINT(1),
    IN EmiteBoleto TINYINT(1), IN EmiteCheque TINYINT(1), IN DescricaoPadraoTarifa VARCHAR(255),
    IN CopiarDescricaoRPS TINYINT(1), IN Aceite TINYINT(1), IN ContaPagamentoEstornoId CHAR(36),
    IN GerarBoletoAutomaticamente TINYINT(1), IN Posto VARCHAR(2), IN CopiarNrNfseParaNrDocumento TINYINT(1),
    IN EnviarProtesto TINYINT(1), IN PermitirReutilizarNrDocumento TINYINT(1), OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_Contas (Id, UnidadeOrganizacionalId, AberturaData, ContaTipo, ContaNome, BancoCodigo,
        BancoNome, Agencia, AgenciaDV, ContaNumero, ContaDV, Carteira, CodigoCedente, InicioNossoNumero,
        FimNossoNumero, Especie, Moeda, DiasLimiteDesconto, DiasVencimento, DiasBaixaDevolucao, DiasProtesto,
        PercentualDesconto, PercentualMultaAtraso, PercentualJurosDiaAtraso, InstrucaoCobranca1, InstrucaoCobranca2,
        InstrucaoCobranca3, InstrucoesCaixa, MensagemReciboSacado, PastaArquivoRemessa, PastaArquivoRetorno,
        AgenciaEndereco, AgenciaCEP, AgenciaBairro, AgenciaMunicipio, AgenciaUF, AgenciaGerente, AgenciaTelefone,
        AgenciaFax, AgenciaObservacao, ChequeEspecialLimite, ChequeEspecialJuros, DescontoLimite, Ativo,
        Observacoes, ParentId, Ordem, Nivel, CodigoConvenio, Cnab, LancarTarifaAutomaticamente, EmiteBoleto,
        EmiteCheque, DescricaoPadraoTarifa, CopiarDescricaoRPS, Aceite, ContaPagamentoEstornoId,
        GerarBoletoAutomaticamente, Posto, CopiarNrNfseParaNrDocumento, EnviarProtesto,
        PermitirReutilizarNrDocumento, RegistroVersao)
    VALUES (Id, UnidadeOrganizacionalId, AberturaData, ContaTipo, ContaNome, BancoCodigo, BancoNome, Agencia,
        AgenciaDV, ContaNumero, ContaDV, Carteira, CodigoCedente, InicioNossoNumero, FimNossoNumero, Especie, Moeda,
        DiasLimiteDesconto, DiasVencimento, DiasBaixaDevolucao, DiasProtesto, PercentualDesconto,
        PercentualMultaAtraso, PercentualJurosDiaAtraso, InstrucaoCobranca1, InstrucaoCobranca2, InstrucaoCobranca3,
        InstrucoesCaixa, MensagemReciboSacado, PastaArquivoRemessa, PastaArquivoRetorno, AgenciaEndereco,
        AgenciaCEP, AgenciaBairro, AgenciaMunicipio, AgenciaUF, AgenciaGerente, AgenciaTelefone, AgenciaFax,
        AgenciaObservacao, ChequeEspecialLimite, ChequeEspecialJuros, DescontoLimite, Ativo, Observacoes, ParentId,
        Ordem, Nivel, CodigoConvenio, Cnab, LancarTarifaAutomaticamente, EmiteBoleto, EmiteCheque,
        DescricaoPadraoTarifa, CopiarDescricaoRPS, Aceite, ContaPagamentoEstornoId, GerarBoletoAutomaticamente,
        Posto, CopiarNrNfseParaNrDocumento, EnviarProtesto, PermitirReutilizarNrDocumento, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_Contas_Update(
    IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36), IN AberturaData DATETIME, IN ContaTipo VARCHAR(2),
    IN ContaNome VARCHAR(100), IN BancoCodigo INT, IN BancoNome VARCHAR(72), IN Agencia VARCHAR(20),
    IN AgenciaDV VARCHAR(1), IN ContaNumero VARCHAR(20), IN ContaDV VARCHAR(1), IN Carteira VARCHAR(6),
    IN CodigoCedente VARCHAR(20), IN InicioNossoNumero BIGINT, IN FimNossoNumero BIGINT, IN Especie VARCHAR(20),
    IN Moeda VARCHAR(20), IN DiasLimiteDesconto INT, IN DiasVencimento INT, IN DiasBaixaDevolucao INT,
    IN DiasProtesto INT, IN PercentualDesconto DECIMAL(18,4), IN PercentualMultaAtraso DECIMAL(18,4),
    IN PercentualJurosDiaAtraso DECIMAL(18,4), IN InstrucaoCobranca1 VARCHAR(255),
    IN InstrucaoCobranca2 VARCHAR(255), IN InstrucaoCobranca3 VARCHAR(255), IN InstrucoesCaixa VARCHAR(255),
    IN MensagemReciboSacado VARCHAR(255), IN PastaArquivoRemessa VARCHAR(255), IN PastaArquivoRetorno VARCHAR(255),
    IN AgenciaEndereco VARCHAR(255), IN AgenciaCEP VARCHAR(9), IN AgenciaBairro VARCHAR(72),
    IN AgenciaMunicipio VARCHAR(72), IN AgenciaUF VARCHAR(2), IN AgenciaGerente VARCHAR(50),
    IN AgenciaTelefone VARCHAR(20), IN AgenciaFax VARCHAR(20), IN AgenciaObservacao TEXT,
    IN ChequeEspecialLimite DECIMAL(18,2), IN ChequeEspecialJuros DECIMAL(18,4), IN DescontoLimite DECIMAL(18,2),
    IN Ativo TINYINT(1), IN Observacoes TEXT, IN ParentId CHAR(36), IN Ordem INT, IN Nivel INT,
    IN CodigoConvenio VARCHAR(20), IN Cnab INT, IN LancarTarifaAutomaticamente TINYINT(1),
    IN EmiteBoleto TINYINT(1), IN EmiteCheque TINYINT(1), IN DescricaoPadraoTarifa VARCHAR(255),
    IN CopiarDescricaoRPS TINYINT(1), IN Aceite TINYINT(1), IN ContaPagamentoEstornoId CHAR(36),
    IN GerarBoletoAutomaticamente TINYINT(1), IN Posto VARCHAR(2), IN CopiarNrNfseParaNrDocumento TINYINT(1),
    IN EnviarProtesto TINYINT(1), IN PermitirReutilizarNrDocumento TINYINT(1), IN RegistroVersao BINARY(8),
    OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_Contas c WHERE c.Id = Id AND c.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A conta foi alterada ou excluída por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_Contas c
    SET c.UnidadeOrganizacionalId = UnidadeOrganizacionalId, c.AberturaData = AberturaData, c.ContaTipo = ContaTipo,
        c.ContaNome = ContaNome, c.BancoCodigo = BancoCodigo, c.BancoNome = BancoNome, c.Agencia = Agencia,
        c.AgenciaDV = AgenciaDV, c.ContaNumero = ContaNumero, c.ContaDV = ContaDV, c.Carteira = Carteira,
        c.CodigoCedente = CodigoCedente, c.InicioNossoNumero = InicioNossoNumero, c.FimNossoNumero = FimNossoNumero,
        c.Especie = Especie, c.Moeda = Moeda, c.DiasLimiteDesconto = DiasLimiteDesconto,
        c.DiasVencimento = DiasVencimento, c.DiasBaixaDevolucao = DiasBaixaDevolucao, c.DiasProtesto = DiasProtesto,
        c.PercentualDesconto = PercentualDesconto, c.PercentualMultaAtraso = PercentualMultaAtraso,
        c.PercentualJurosDiaAtraso = PercentualJurosDiaAtraso, c.InstrucaoCobranca1 = InstrucaoCobranca1,
        c.InstrucaoCobranca2 = InstrucaoCobranca2, c.InstrucaoCobranca3 = InstrucaoCobranca3,
        c.InstrucoesCaixa = InstrucoesCaixa, c.MensagemReciboSacado = MensagemReciboSacado,
        c.PastaArquivoRemessa = PastaArquivoRemessa, c.PastaArquivoRetorno = PastaArquivoRetorno,
        c.AgenciaEndereco = AgenciaEndereco, c.AgenciaCEP = AgenciaCEP, c.AgenciaBairro = AgenciaBairro,
        c.AgenciaMunicipio = AgenciaMunicipio, c.AgenciaUF = AgenciaUF, c.AgenciaGerente = AgenciaGerente,
        c.AgenciaTelefone = AgenciaTelefone, c.AgenciaFax = AgenciaFax, c.AgenciaObservacao = AgenciaObservacao,
        c.ChequeEspecialLimite = ChequeEspecialLimite, c.ChequeEspecialJuros = ChequeEspecialJuros,
        c.DescontoLimite = DescontoLimite, c.Ativo = Ativo, c.Observacoes = Observacoes, c.ParentId = ParentId,
        c.Ordem = Ordem, c.Nivel = Nivel, c.CodigoConvenio = CodigoConvenio, c.Cnab = Cnab,
        c.LancarTarifaAutomaticamente = LancarTarifaAutomaticamente, c.EmiteBoleto = EmiteBoleto,
        c.EmiteCheque = EmiteCheque, c.DescricaoPadraoTarifa = DescricaoPadraoTarifa,
        c.CopiarDescricaoRPS = CopiarDescricaoRPS, c.Aceite = Aceite,
        c.ContaPagamentoEstornoId = ContaPagamentoEstornoId,
        c.GerarBoletoAutomaticamente = GerarBoletoAutomaticamente, c.Posto = Posto,
        c.CopiarNrNfseParaNrDocumento = CopiarNrNfseParaNrDocumento, c.EnviarProtesto = EnviarProtesto,
        c.PermitirReutilizarNrDocumento = PermitirReutilizarNrDocumento, c.RegistroVersao = NewRegistroVersao
    WHERE c.Id = Id;
END //

-- The periodic receipts' keys that Conta looks for have names longer than MariaDB allows: raised here by name.
CREATE PROCEDURE Financeiro_Contas_Delete(IN Id CHAR(36))
BEGIN
    IF EXISTS (SELECT 1 FROM Financeiro_RecebimentosPeriodicos r WHERE r.ContaControleId = Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaBancariaId';
    END IF;
    IF EXISTS (SELECT 1 FROM Financeiro_RecebimentosPeriodicos r WHERE r.ContaControleDestinoId = Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'FK_Financeiro_RecebimentosPeriodicos_Financeiro_Contas_ContaControleDestinoId';
    END IF;
    DELETE c FROM Financeiro_Contas c WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_Contas_ObterSaldo(IN ContaBancariaId CHAR(36), IN DataReferencia DATETIME)
BEGIN
    SELECT Financeiro_Contas_SaldoNaData(ContaBancariaId, DataReferencia) AS Saldo;
END //

-- The highest order number in use; no row when there is no account.
CREATE PROCEDURE Financeiro_Contas_ProximoNumeroOrdem()
BEGIN
    SELECT MAX(c.Ordem) AS Ordem FROM Financeiro_Contas c HAVING MAX(c.Ordem) IS NOT NULL;
END //

-- The accounts of a type, in tree order; the type ND (not chosen) gives every account.
CREATE PROCEDURE Financeiro_Contas_GetListValue(IN ContaTipo VARCHAR(2))
BEGIN
    SELECT v.GrupoGerencialId, v.UnidadeOrganizacionalId, v.Id, v.Ativo, v.ContaNome, v.Nivel
    FROM Financeiro_Contas_Consulta_View v
    WHERE ContaTipo = 'ND' OR v.ContaTipo = ContaTipo
    ORDER BY v.Ordem;
END //

CREATE PROCEDURE Financeiro_Contas_GetListValueTodasAsContas()
BEGIN
    SELECT v.GrupoGerencialId, v.UnidadeOrganizacionalId, v.Id, v.Ativo, v.ContaNome, v.Nivel
    FROM Financeiro_Contas_Consulta_View v
    ORDER BY v.Ordem;
END //

CREATE PROCEDURE Financeiro_BoletosRemessas_Add(IN Id CHAR(36), IN ContaId CHAR(36), IN RemessaNumero INT, IN Status INT,
    IN DataHora DATETIME)
BEGIN
    INSERT INTO Financeiro_BoletosRemessas (Id, ContaId, RemessaNumero, Status, DataHora)
    VALUES (Id, ContaId, RemessaNumero, Status, DataHora);
END //

-- The number of the account's last remittance (generated or corrected); no row when there is none.
CREATE PROCEDURE Financeiro_BoletosRemessas_GetLast(IN ContaId CHAR(36))
BEGIN
    SELECT r.RemessaNumero FROM Financeiro_BoletosRemessas r WHERE r.ContaId = ContaId ORDER BY r.Sequencia DESC LIMIT 1;
END //

CREATE PROCEDURE BancoCobranca_Get(IN Id CHAR(36))
BEGIN
    SELECT b.Id, b.BancoCodigo, b.OcorrenciaCodigo, b.MotivoCodigo, b.Descricao FROM Financeiro_BancosCobranca b WHERE b.Id = Id;
END //

CREATE PROCEDURE BancoCobranca_Add(IN Id CHAR(36), IN BancoCodigo INT, IN OcorrenciaCodigo VARCHAR(3), IN MotivoCodigo VARCHAR(3),
    IN Descricao VARCHAR(100))
BEGIN
    INSERT INTO Financeiro_BancosCobranca (Id, BancoCodigo, OcorrenciaCodigo, MotivoCodigo, Descricao)
    VALUES (Id, BancoCodigo, OcorrenciaCodigo, MotivoCodigo, Descricao);
END //

CREATE PROCEDURE BancoCobranca_Update(IN Id CHAR(36), IN BancoCodigo INT, IN OcorrenciaCodigo VARCHAR(3), IN MotivoCodigo VARCHAR(3),
    IN Descricao VARCHAR(100))
BEGIN
    UPDATE Financeiro_BancosCobranca b
    SET b.BancoCodigo = BancoCodigo, b.OcorrenciaCodigo = OcorrenciaCodigo, b.MotivoCodigo = MotivoCodigo, b.Descricao = Descricao
    WHERE b.Id = Id;
END //

CREATE PROCEDURE BancoCobranca_Delete(IN Id CHAR(36))
BEGIN
    DELETE b FROM Financeiro_BancosCobranca b WHERE b.Id = Id;
END //

CREATE PROCEDURE Financeiro_ContasCobranca_Get(IN Id CHAR(36))
BEGIN
    SELECT cc.Id, cc.ContaId, cc.OcorrenciaCodigo, cc.MotivoCodigo, cc.Descricao, cc.ValorUnitario, cc.PlanoContaId
    FROM Financeiro_ContasCobranca cc WHERE cc.Id = Id;
END //

CREATE PROCEDURE Financeiro_ContasCobranca_Add(IN Id CHAR(36), IN ContaId CHAR(36), IN OcorrenciaCodigo VARCHAR(3),
    IN MotivoCodigo VARCHAR(3), IN Descricao VARCHAR(100), IN ValorUnitario DECIMAL(18,2), IN PlanoContaId CHAR(36))
BEGIN
    INSERT INTO Financeiro_ContasCobranca (Id, ContaId, OcorrenciaCodigo, MotivoCodigo, Descricao, ValorUnitario, PlanoContaId)
    VALUES (Id, ContaId, OcorrenciaCodigo, MotivoCodigo, Descricao, ValorUnitario, PlanoContaId);
END //

CREATE PROCEDURE Financeiro_ContasCobranca_Update(IN Id CHAR(36), IN ContaId CHAR(36), IN OcorrenciaCodigo VARCHAR(3),
    IN MotivoCodigo VARCHAR(3), IN Descricao VARCHAR(100), IN ValorUnitario DECIMAL(18,2), IN PlanoContaId CHAR(36))
BEGIN
    UPDATE Financeiro_ContasCobranca cc
    SET cc.ContaId = ContaId, cc.OcorrenciaCodigo = OcorrenciaCodigo, cc.MotivoCodigo = MotivoCodigo,
        cc.Descricao = Descricao, cc.ValorUnitario = ValorUnitario, cc.PlanoContaId = PlanoContaId
    WHERE cc.Id = Id;
END //

CREATE PROCEDURE Financeiro_ContasCobranca_Delete(IN Id CHAR(36))
BEGIN
    DELETE cc FROM Financeiro_ContasCobranca cc WHERE cc.Id = Id;
END //

DELIMITER ;
