-- Contracts (Contrato), their fiscal data (ContratoDadoFiscal) and the view that the contract lists read. The fiscal
-- data's PlanoContaTipo is the type (ContaTipo) of its chart account. CnaeServicoId has no foreign key: the name that
-- ContratoDadoFiscal looks for (FK_..._Financeiro_EmpresaCnaeServicos) is longer than MariaDB's 64 characters.

CREATE TABLE Financeiro_Contratos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UnidadeOrganizacionalId CHAR(36) NOT NULL,
    Numero VARCHAR(255) NOT NULL,
    Resumo VARCHAR(255) NOT NULL DEFAULT '',
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    ContatoId CHAR(36) NOT NULL,
    TipoApuracao VARCHAR(2) NOT NULL DEFAULT '',
    PrazoPagamento INT NOT NULL DEFAULT 0,
    FaturamentoDatasPreferenciais VARCHAR(50) NOT NULL DEFAULT '',
    Valor DECIMAL(18,2) NOT NULL DEFAULT 0,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    Observacoes TEXT NOT NULL,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    EntradaDataHora DATETIME NULL,
    EntradaUsuario VARCHAR(50) NOT NULL DEFAULT '',
    DataEmissao DATETIME NULL,
    DataVencimento DATETIME NULL,
    IndicacaoContatoId CHAR(36) NULL,
    MesFaturamento INT NOT NULL DEFAULT 0,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT IX_Financeiro_Contratos_Numero_UnidadeOrganizacionalId UNIQUE (Numero, UnidadeOrganizacionalId),
    CONSTRAINT FK_Financeiro_Contratos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Financeiro_Contratos_Principal_UnidadesOrganizacionais FOREIGN KEY (UnidadeOrganizacionalId) REFERENCES Principal_UnidadesOrganizacionais (Id)
);

CREATE TABLE Financeiro_ContratosDadosFiscais (
    ContratoId CHAR(36) NOT NULL PRIMARY KEY,
    CodigoNaturezaOperacao INT NOT NULL DEFAULT 0,
    MunicipioCodigoIBGE INT NOT NULL DEFAULT 0,
    MunicipioServico VARCHAR(72) NOT NULL DEFAULT '',
    UfServico VARCHAR(2) NOT NULL DEFAULT '',
    TomadorRetemISS TINYINT(1) NOT NULL DEFAULT 0,
    AliquotaISSRetencao DOUBLE NOT NULL DEFAULT 0,
    CnaeId CHAR(36) NULL,
    CnaeServicoId CHAR(36) NULL,
    EmitirNotaFiscal TINYINT(1) NOT NULL DEFAULT 0,
    EmitirRecibo TINYINT(1) NOT NULL DEFAULT 0,
    EmitirBoleto TINYINT(1) NOT NULL DEFAULT 0,
    ObservacaoBoleto VARCHAR(255) NOT NULL DEFAULT '',
    CentroCustoId CHAR(36) NULL,
    PlanoContaId CHAR(36) NULL,
    CONSTRAINT FK_Financeiro_ContratosDadosFiscais_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Financeiro_ContratosDadosFiscais_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_ContratosDadosFiscais_Financeiro_EmpresaCnae FOREIGN KEY (CnaeId) REFERENCES Empresas_EmpresasCnaes (Id)
);

CREATE VIEW Financeiro_Contratos_View AS
SELECT c.Id, c.UnidadeOrganizacionalId, u.NomeRazaoSocial AS UnidadeOrganizacionalNome, u.GrupoGerencialId,
       c.Numero, c.Resumo, c.Descricao, c.ContatoId, c.TipoApuracao, c.PrazoPagamento, c.FaturamentoDatasPreferenciais,
       c.Valor, c.Ativo, c.Observacoes, c.UltimaAlteracaoDataHora, c.UltimaAlteracaoUsuario, c.EntradaDataHora,
       c.EntradaUsuario, c.DataEmissao, c.DataVencimento, c.IndicacaoContatoId, c.MesFaturamento,
       f.CentroCustoId, cc.Nome AS CentroCustoNome, f.CodigoNaturezaOperacao, f.MunicipioCodigoIBGE, f.MunicipioServico,
       f.UfServico, f.TomadorRetemISS, f.AliquotaISSRetencao, f.CnaeId, f.CnaeServicoId, f.EmitirNotaFiscal,
       f.EmitirRecibo, f.EmitirBoleto, f.ObservacaoBoleto, pc.ContaTipo AS PlanoContaTipo, f.PlanoContaId, pc.Nome AS PlanoContaNome,
       ct.CpfCnpj AS ContatoCpfCnpj, ct.NomeRazaoSocial AS ContatoNomeRazaoSocial, ct.Municipio AS ContatoMunicipio,
       ct.UF AS ContatoUF, ct.NomeFantasia AS ContatoNomeFantasia, ct.Nome AS ContatoNome, ct.Cargo AS CargoContato,
       ct.Telefone1DDD, ct.Telefone1, ct.Telefone1Tipo, ct.Telefone2DDD, ct.Telefone2, ct.Telefone2Tipo,
       ct.Telefone3DDD, ct.Telefone3, ct.Telefone3Tipo, ct.Radio, ct.Email, ct.ContatoCobranca, ct.CargoContatoCobranca,
       ct.Telefone1CobrancaDDD, ct.Telefone1Cobranca, ct.Telefone1CobrancaTipo, ct.Telefone2CobrancaDDD,
       ct.Telefone2Cobranca, ct.Telefone2CobrancaTipo, ct.Telefone3CobrancaDDD, ct.Telefone3Cobranca,
       ct.Telefone3CobrancaTipo, ct.RadioCobranca, ct.EmailCobranca
FROM Financeiro_Contratos c
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
JOIN Principal_Contatos ct ON ct.Id = c.ContatoId
LEFT JOIN Financeiro_ContratosDadosFiscais f ON f.ContratoId = c.Id
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = f.CentroCustoId
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = f.PlanoContaId;

DELIMITER //

CREATE PROCEDURE Financeiro_Contratos_Get(IN Id CHAR(36))
BEGIN
    SELECT c.Id, c.UnidadeOrganizacionalId, u.NomeRazaoSocial AS UnidadeOrganizacionalNome, c.Numero, c.Resumo,
           c.Descricao, c.ContatoId, ct.CpfCnpj AS ContatoCpfCnpj, ct.NomeRazaoSocial AS ContatoNomeRazaoSocial,
           c.TipoApuracao, c.PrazoPagamento, c.FaturamentoDatasPreferenciais, c.Valor, c.Ativo, c.Observacoes,
           c.UltimaAlteracaoDataHora, c.UltimaAlteracaoUsuario, c.EntradaDataHora, c.EntradaUsuario, c.DataEmissao,
           c.DataVencimento, c.IndicacaoContatoId, c.RegistroVersao, c.MesFaturamento
    FROM Financeiro_Contratos c
    JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
    JOIN Principal_Contatos ct ON ct.Id = c.ContatoId
    WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_Contratos_Add(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36), IN Numero VARCHAR(255),
    IN Resumo VARCHAR(255), IN Descricao VARCHAR(255), IN ContatoId CHAR(36), IN TipoApuracao VARCHAR(2),
    IN PrazoPagamento INT, IN FaturamentoDatasPreferenciais VARCHAR(50), IN Valor DECIMAL(18,2), IN Ativo TINYINT(1),
    IN Observacoes TEXT, IN UltimaAlteracaoDataHora DATETIME, IN UltimaAlteracaoUsuario VARCHAR(50),
    IN EntradaDataHora DATETIME, IN EntradaUsuario VARCHAR(50), IN DataEmissao DATETIME, IN DataVencimento DATETIME,
    IN IndicacaoContatoId CHAR(36), IN MesFaturamento INT, OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_Contratos (Id, UnidadeOrganizacionalId, Numero, Resumo, Descricao, ContatoId, TipoApuracao,
        PrazoPagamento, FaturamentoDatasPreferenciais, Valor, Ativo, Observacoes, UltimaAlteracaoDataHora,
        UltimaAlteracaoUsuario, EntradaDataHora, EntradaUsuario, DataEmissao, DataVencimento, IndicacaoContatoId,
        MesFaturamento, RegistroVersao)
    VALUES (Id, UnidadeOrganizacionalId, Numero, Resumo, Descricao, ContatoId, TipoApuracao, PrazoPagamento,
        FaturamentoDatasPreferenciais, Valor, Ativo, Observacoes, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario,
        EntradaDataHora, EntradaUsuario, DataEmissao, DataVencimento, IndicacaoContatoId, MesFaturamento,
        NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_Contratos_Update(IN Id CHAR(36), IN UnidadeOrganizacionalId CHAR(36),
    IN Numero VARCHAR(255), IN Resumo VARCHAR(255), IN Descricao VARCHAR(255), IN ContatoId CHAR(36),
    IN TipoApuracao VARCHAR(2), IN PrazoPagamento INT, IN FaturamentoDatasPreferenciais VARCHAR(50),
    IN Valor DECIMAL(18,2), IN Ativo TINYINT(1), IN Observacoes TEXT, IN RegistroVersao BINARY(8),
    IN UltimaAlteracaoDataHora DATETIME, IN UltimaAlteracaoUsuario VARCHAR(50), IN EntradaDataHora DATETIME,
    IN EntradaUsuario VARCHAR(50), IN DataEmissao DATETIME, IN DataVencimento DATETIME, IN IndicacaoContatoId CHAR(36),
    IN MesFaturamento INT, OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_Contratos c WHERE c.Id = Id AND c.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O contrato foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_Contratos c
    SET c.UnidadeOrganizacionalId = UnidadeOrganizacionalId, c.Numero = Numero, c.Resumo = Resumo,
        c.Descricao = Descricao, c.ContatoId = ContatoId, c.TipoApuracao = TipoApuracao,
        c.PrazoPagamento = PrazoPagamento, c.FaturamentoDatasPreferenciais = FaturamentoDatasPreferenciais,
        c.Valor = Valor, c.Ativo = Ativo, c.Observacoes = Observacoes,
        c.UltimaAlteracaoDataHora = UltimaAlteracaoDataHora, c.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario,
        c.EntradaDataHora = EntradaDataHora, c.EntradaUsuario = EntradaUsuario, c.DataEmissao = DataEmissao,
        c.DataVencimento = DataVencimento, c.IndicacaoContatoId = IndicacaoContatoId,
        c.MesFaturamento = MesFaturamento, c.RegistroVersao = NewRegistroVersao
    WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_Contratos_Delete(IN Id CHAR(36))
BEGIN
    DELETE c FROM Financeiro_Contratos c WHERE c.Id = Id;
END //

CREATE PROCEDURE Financeiro_Contratos_GetListValue(IN ContatoId CHAR(36))
BEGIN
    SELECT c.Id, c.Numero, c.UnidadeOrganizacionalId
    FROM Financeiro_Contratos c
    WHERE c.ContatoId = ContatoId
    ORDER BY c.Numero;
END //

CREATE PROCEDURE Financeiro_ContratosDadosFiscais_Get(IN ContratoId CHAR(36))
BEGIN
    SELECT f.ContratoId, f.CodigoNaturezaOperacao, f.MunicipioCodigoIBGE, f.MunicipioServico, f.UfServico,
           f.TomadorRetemISS, f.AliquotaISSRetencao, f.CnaeId, f.CnaeServicoId, f.EmitirNotaFiscal, f.EmitirRecibo,
           f.EmitirBoleto, f.ObservacaoBoleto, f.CentroCustoId, f.PlanoContaId, pc.ContaTipo AS PlanoContaTipo
    FROM Financeiro_ContratosDadosFiscais f
    LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = f.PlanoContaId
    WHERE f.ContratoId = ContratoId;
END //

CREATE PROCEDURE Financeiro_ContratosDadosFiscais_Add(IN ContratoId CHAR(36), IN CodigoNaturezaOperacao INT,
    IN MunicipioCodigoIBGE INT, IN MunicipioServico VARCHAR(72), IN UfServico VARCHAR(2), IN TomadorRetemISS TINYINT(1),
    IN AliquotaISSRetencao DOUBLE, IN CnaeId CHAR(36), IN CnaeServicoId CHAR(36), IN EmitirNotaFiscal TINYINT(1),
    IN EmitirRecibo TINYINT(1), IN EmitirBoleto TINYINT(1), IN ObservacaoBoleto VARCHAR(255), IN CentroCustoId CHAR(36),
    IN PlanoContaId CHAR(36))
BEGIN
    INSERT INTO Financeiro_ContratosDadosFiscais (ContratoId, CodigoNaturezaOperacao, MunicipioCodigoIBGE,
        MunicipioServico, UfServico, TomadorRetemISS, AliquotaISSRetencao, CnaeId, CnaeServicoId, EmitirNotaFiscal,
        EmitirRecibo, EmitirBoleto, ObservacaoBoleto, CentroCustoId, PlanoContaId)
    VALUES (ContratoId, CodigoNaturezaOperacao, MunicipioCodigoIBGE, MunicipioServico, UfServico, TomadorRetemISS,
        AliquotaISSRetencao, CnaeId, CnaeServicoId, EmitirNotaFiscal, EmitirRecibo, EmitirBoleto, ObservacaoBoleto,
        CentroCustoId, PlanoContaId);
END //

CREATE PROCEDURE Financeiro_ContratosDadosFiscais_Update(IN ContratoId CHAR(36), IN CodigoNaturezaOperacao INT,
    IN MunicipioCodigoIBGE INT, IN MunicipioServico VARCHAR(72), IN UfServico VARCHAR(2), IN TomadorRetemISS TINYINT(1),
    IN AliquotaISSRetencao DOUBLE, IN CnaeId CHAR(36), IN CnaeServicoId CHAR(36), IN EmitirNotaFiscal TINYINT(1),
    IN EmitirRecibo TINYINT(1), IN EmitirBoleto TINYINT(1), IN ObservacaoBoleto VARCHAR(255), IN CentroCustoId CHAR(36),
    IN PlanoContaId CHAR(36))
BEGIN
    UPDATE Financeiro_ContratosDadosFiscais f
    SET f.CodigoNaturezaOperacao = CodigoNaturezaOperacao, f.MunicipioCodigoIBGE = MunicipioCodigoIBGE,
        f.MunicipioServico = MunicipioServico, f.UfServico = UfServico, f.TomadorRetemISS = TomadorRetemISS,
        f.AliquotaISSRetencao = AliquotaISSRetencao, f.CnaeId = CnaeId, f.CnaeServicoId = CnaeServicoId,
        f.EmitirNotaFiscal = EmitirNotaFiscal, f.EmitirRecibo = EmitirRecibo, f.EmitirBoleto = EmitirBoleto,
        f.ObservacaoBoleto = ObservacaoBoleto, f.CentroCustoId = CentroCustoId, f.PlanoContaId = PlanoContaId
    WHERE f.ContratoId = ContratoId;
END //

CREATE PROCEDURE Financeiro_ContratosDadosFiscais_Delete(IN ContratoId CHAR(36))
BEGIN
    DELETE f FROM Financeiro_ContratosDadosFiscais f WHERE f.ContratoId = ContratoId;
END //

DELIMITER ;
