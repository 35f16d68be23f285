-- Services: service units (Unidade), service types (TipoServico), the services linked to a contract
-- (ItemServicoVinculado), measurements (Medicao) and their items (ItemMedicao), with the views their lists and the
-- measurement report read. The attribute-driven classes send one @parameter per property (not [GetOnly]), so the
-- Add and Update procedures take exactly those; the included/changed date-times are set here.

CREATE TABLE Servicos_Unidades (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(50) NOT NULL
);

CREATE TABLE Servicos_Tipos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(100) NOT NULL,
    IdentificacaoRapida VARCHAR(50) NOT NULL DEFAULT '',
    Vinculo VARCHAR(50) NOT NULL DEFAULT '',
    Desconto TINYINT(1) NOT NULL DEFAULT 0,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    UnidadeId CHAR(36) NOT NULL,
    CentroCustoId CHAR(36) NOT NULL,
    CONSTRAINT FK_Servicos_Tipos_Servicos_Unidades FOREIGN KEY (UnidadeId) REFERENCES Servicos_Unidades (Id),
    CONSTRAINT FK_Servicos_Tipos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE TABLE Servicos_ItensServicosVinculados (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContratoId CHAR(36) NOT NULL,
    ServicoTipoId CHAR(36) NOT NULL,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    TipoApuracao VARCHAR(2) NOT NULL DEFAULT '',
    ComissaoValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    CentroCustoId CHAR(36) NOT NULL,
    IncluidoDataHora DATETIME NOT NULL,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    CONSTRAINT IX_ContratoId_ServicoTipoId UNIQUE (ContratoId, ServicoTipoId),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Servicos_Tipos FOREIGN KEY (ServicoTipoId) REFERENCES Servicos_Tipos (Id),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE TABLE Servicos_Medicoes (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Sequencia BIGINT NOT NULL AUTO_INCREMENT UNIQUE,
    CompetenciaDataInicial DATETIME NOT NULL,
    CompetenciaDataFinal DATETIME NOT NULL,
    Referencia VARCHAR(50) NOT NULL,
    PlanoContaTipo VARCHAR(1) NOT NULL DEFAULT '',
    IncluidoDataHora DATETIME NOT NULL,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    ContatoId CHAR(36) NOT NULL,
    ContratoId CHAR(36) NOT NULL,
    Status VARCHAR(2) NOT NULL DEFAULT '',
    VencimentoData DATETIME NULL,
    LancamentoId CHAR(36) NULL,
    DocumentoTipo CHAR(36) NULL,
    PlanoContaId CHAR(36) NULL,
    MotivoCancelamento VARCHAR(255) NOT NULL DEFAULT '',
    CONSTRAINT FK_Servicos_Medicoes_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Servicos_Medicoes_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id),
    CONSTRAINT FK_Servicos_Medicoes_Financeiro_DocumentosTipos FOREIGN KEY (DocumentoTipo) REFERENCES Financeiro_DocumentosTipos (Id),
    CONSTRAINT FK_Servicos_Medicoes_Financeiro_PlanoContas FOREIGN KEY (PlanoContaId) REFERENCES Financeiro_PlanoContas (Id)
);

CREATE TABLE Servicos_ItensMedicao (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    MedicaoId CHAR(36) NOT NULL,
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    Quantidade INT NOT NULL DEFAULT 0,
    QuantidadeDesconto INT NOT NULL DEFAULT 0,
    QuantidadeTotal INT NOT NULL DEFAULT 0,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorTotal DECIMAL(18,2) NOT NULL DEFAULT 0,
    ComissaoValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    ComissaoValorTotal DECIMAL(18,2) NOT NULL DEFAULT 0,
    IncluidoDataHora DATETIME NOT NULL,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    ItemServicoVinculadoId CHAR(36) NULL,
    ServicoNome VARCHAR(100) NOT NULL DEFAULT '',
    ServicoIdentificacaoRapida VARCHAR(50) NOT NULL DEFAULT '',
    ServicoVinculo VARCHAR(50) NOT NULL DEFAULT '',
    ServicoDesconto TINYINT(1) NOT NULL DEFAULT 0,
    TipoApuracao VARCHAR(2) NOT NULL DEFAULT '',
    ServicoId CHAR(36) NULL,
    CentroCustoId CHAR(36) NOT NULL,
    CONSTRAINT FK_Servicos_ItensMedicao_Servicos_Medicoes FOREIGN KEY (MedicaoId) REFERENCES Servicos_Medicoes (Id) ON DELETE CASCADE,
    CONSTRAINT FK_Servicos_ItensMedicao_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE VIEW Servicos_Tipos_View AS
SELECT t.Id, t.Nome, t.IdentificacaoRapida, t.Vinculo, t.Desconto, t.ValorUnitario, t.UnidadeId, t.CentroCustoId,
       u.Nome AS UnidadeNome, cc.Nome AS CentroCustoNome
FROM Servicos_Tipos t
JOIN Servicos_Unidades u ON u.Id = t.UnidadeId
JOIN Financeiro_CentrosCustos cc ON cc.Id = t.CentroCustoId;

CREATE VIEW Servicos_ItensServicosVinculados_View AS
SELECT i.Id, i.ContratoId, i.ServicoTipoId, i.ValorUnitario, i.TipoApuracao, i.ComissaoValorUnitario, i.CentroCustoId,
       i.IncluidoDataHora, i.UltimaAlteracaoDataHora, i.UltimaAlteracaoUsuario, u.Nome AS UnidadeNome,
       t.Nome AS ServicoTipoNome, t.ValorUnitario AS ServicoTipoValorUnitario, c.IndicacaoContatoId, t.UnidadeId,
       t.IdentificacaoRapida AS ServicoIdentificacaoRapida, t.Vinculo AS ServicoVinculo, t.Desconto AS ServicoDesconto,
       cc.Nome AS ServicoTipoCentroCusto, c.UnidadeOrganizacionalId
FROM Servicos_ItensServicosVinculados i
JOIN Servicos_Tipos t ON t.Id = i.ServicoTipoId
JOIN Servicos_Unidades u ON u.Id = t.UnidadeId
JOIN Financeiro_Contratos c ON c.Id = i.ContratoId
JOIN Financeiro_CentrosCustos cc ON cc.Id = t.CentroCustoId;

-- A measurement with its contact, contract (unit, referral, cost centre of the fiscal data), document type, chart
-- account and generated entry. LancamentoReferencia comes last: setting it works out MedicaoPaga from Id and ContaTipo.
CREATE VIEW Servicos_Medicoes_View AS
SELECT m.Id, m.Sequencia, m.CompetenciaDataInicial, m.CompetenciaDataFinal, m.Referencia, m.PlanoContaTipo,
       m.IncluidoDataHora, m.UltimaAlteracaoDataHora, m.UltimaAlteracaoUsuario, m.ContatoId, m.ContratoId, m.Status,
       m.VencimentoData, m.LancamentoId, m.DocumentoTipo, m.PlanoContaId, m.MotivoCancelamento,
       ct.CpfCnpj AS ContatoCpfCnpj, ct.NomeFantasia AS ContatoNomeFantasia, ct.NomeRazaoSocial AS ContatoNomeRazaoSocial,
       ct.Municipio AS ContatoMunicipio, ct.UF AS ContatoUf, c.Numero AS ContratoNumero, c.UnidadeOrganizacionalId,
       i.Id AS IndicacaoId, i.CPF_CNPJ AS IndicacaoCpfCnpj, i.Nome_RazaoSocial AS IndicacaoNomeRazaoSocial,
       f.CentroCustoId, cc.Nome AS CentroCustoNome, cc.Codigo AS CentroCustoCodigo, dt.Nome AS DocumentoTipoNome,
       l.Sequencia AS LancamentoNumero, pc.Nome AS PlanoContaNome, conta.ContaTipo, l.Referencia AS LancamentoReferencia
FROM Servicos_Medicoes m
JOIN Principal_Contatos ct ON ct.Id = m.ContatoId
JOIN Financeiro_Contratos c ON c.Id = m.ContratoId
LEFT JOIN Principal_Indicacoes i ON i.Id = c.IndicacaoContatoId
LEFT JOIN Financeiro_ContratosDadosFiscais f ON f.ContratoId = c.Id
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = f.CentroCustoId
LEFT JOIN Financeiro_DocumentosTipos dt ON dt.Id = m.DocumentoTipo
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = m.PlanoContaId
LEFT JOIN Financeiro_Lancamentos l ON l.Id = m.LancamentoId
LEFT JOIN Financeiro_Contas conta ON conta.Id = l.ContaControleId;

CREATE VIEW Servicos_ItensMedicao_View AS
SELECT i.*, u.Nome AS UnidadeNome
FROM Servicos_ItensMedicao i
LEFT JOIN Servicos_Tipos t ON t.Id = i.ServicoId
LEFT JOIN Servicos_Unidades u ON u.Id = t.UnidadeId;

-- The measurement report: one row per measurement item, with its measurement, client and generated entry
-- (DataVencimento: the entry's date). LancamentoReferencia comes last, after MedicaoId and ContaTipo.
CREATE VIEW Servicos_RelatorioMedicoes_View AS
SELECT i.Id, i.MedicaoId, i.ServicoId, i.ServicoNome, t.Nome AS ServicoTipoNome, i.ServicoVinculo,
       i.ServicoIdentificacaoRapida, ct.CpfCnpj AS CPF_CNPJ, ct.NomeRazaoSocial AS Nome_RazaoSocial, i.Quantidade,
       i.QuantidadeDesconto, i.ValorTotal, i.ValorUnitario, conta.ContaTipo, i.ServicoDesconto, m.PlanoContaTipo,
       m.CompetenciaDataInicial, m.CompetenciaDataFinal, m.VencimentoData, l.Data AS DataVencimento, i.CentroCustoId,
       cc.Nome AS CentroCustoNome, m.PlanoContaId, pc.Nome AS PlanoContaNome, m.Sequencia AS MedicaoNumero,
       u.Nome AS UnidadeNome, ct.UF, ct.Municipio, i.TipoApuracao, m.Status, c.UnidadeOrganizacionalId,
       l.Referencia AS LancamentoReferencia
FROM Servicos_ItensMedicao i
JOIN Servicos_Medicoes m ON m.Id = i.MedicaoId
JOIN Principal_Contatos ct ON ct.Id = m.ContatoId
JOIN Financeiro_Contratos c ON c.Id = m.ContratoId
LEFT JOIN Servicos_Tipos t ON t.Id = i.ServicoId
LEFT JOIN Servicos_Unidades u ON u.Id = t.UnidadeId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = i.CentroCustoId
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = m.PlanoContaId
LEFT JOIN Financeiro_Lancamentos l ON l.Id = m.LancamentoId
LEFT JOIN Financeiro_Contas conta ON conta.Id = l.ContaControleId;

DELIMITER //

CREATE PROCEDURE Servicos_Unidades_Get(IN Id CHAR(36))
BEGIN
    SELECT u.Id, u.Nome FROM Servicos_Unidades u WHERE u.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_Tipos_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Add(IN Id CHAR(36), IN Nome VARCHAR(100), IN IdentificacaoRapida VARCHAR(50),
    IN Vinculo VARCHAR(50), IN Desconto TINYINT(1), IN ValorUnitario DECIMAL(18,2), IN UnidadeId CHAR(36),
    IN CentroCustoId CHAR(36))
BEGIN
    INSERT INTO Servicos_Tipos (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId)
    VALUES (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId);
END //

CREATE PROCEDURE Servicos_Tipos_Update(IN Id CHAR(36), IN Nome VARCHAR(100), IN IdentificacaoRapida VARCHAR(50),
    IN Vinculo VARCHAR(50), IN Desconto TINYINT(1), IN ValorUnitario DECIMAL(18,2), IN UnidadeId CHAR(36),
    IN CentroCustoId CHAR(36))
BEGIN
    UPDATE Servicos_Tipos t
    SET t.Nome = Nome, t.IdentificacaoRapida = IdentificacaoRapida, t.Vinculo = Vinculo, t.Desconto = Desconto,
        t.ValorUnitario = ValorUnitario, t.UnidadeId = UnidadeId, t.CentroCustoId = CentroCustoId
    WHERE t.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Delete(IN Id CHAR(36))
BEGIN
    DELETE t FROM Servicos_Tipos t WHERE t.Id = Id;
END //

-- The rows of the view that meet the filter (a WHERE condition; empty: all), in the order asked (empty: by name).
CREATE PROCEDURE Servicos_Tipos_GetList(IN Filter TEXT, IN `Order` TEXT)
BEGIN
    SET @sql = CONCAT('SELECT * FROM Servicos_Tipos_View', IF(IFNULL(Filter, '') = '', '', CONCAT(' WHERE ', Filter)),
        ' ORDER BY ', IF(IFNULL(`Order`, '') = '', 'Nome', `Order`));
    PREPARE consulta FROM @sql;
    EXECUTE consulta;
    DEALLOCATE PREPARE consulta;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_ItensServicosVinculados_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Add(IN Id CHAR(36), IN ContratoId CHAR(36), IN ServicoTipoId CHAR(36),
    IN ValorUnitario DECIMAL(18,2), IN TipoApuracao VARCHAR(2), IN UltimaAlteracaoUsuario VARCHAR(50),
    IN ComissaoValorUnitario DECIMAL(18,2), IN CentroCustoId CHAR(36))
BEGIN
    INSERT INTO Servicos_ItensServicosVinculados (Id, ContratoId, ServicoTipoId, ValorUnitario, TipoApuracao,
        ComissaoValorUnitario, CentroCustoId, IncluidoDataHora, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario)
    VALUES (Id, ContratoId, ServicoTipoId, ValorUnitario, TipoApuracao, ComissaoValorUnitario, CentroCustoId, NOW(),
        NOW(), UltimaAlteracaoUsuario);
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Update(IN Id CHAR(36), IN ContratoId CHAR(36),
    IN ServicoTipoId CHAR(36), IN ValorUnitario DECIMAL(18,2), IN TipoApuracao VARCHAR(2),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ComissaoValorUnitario DECIMAL(18,2), IN CentroCustoId CHAR(36))
BEGIN
    UPDATE Servicos_ItensServicosVinculados i
    SET i.ContratoId = ContratoId, i.ServicoTipoId = ServicoTipoId, i.ValorUnitario = ValorUnitario,
        i.TipoApuracao = TipoApuracao, i.ComissaoValorUnitario = ComissaoValorUnitario, i.CentroCustoId = CentroCustoId,
        i.UltimaAlteracaoDataHora = NOW(), i.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario
    WHERE i.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Delete(IN Id CHAR(36))
BEGIN
    DELETE i FROM Servicos_ItensServicosVinculados i WHERE i.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_GetList(IN ContratoId CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_ItensServicosVinculados_View v WHERE v.ContratoId = ContratoId ORDER BY v.ServicoTipoNome;
END //

-- The services linked to the contract by name (all linked services when the contract is the empty Guid).
CREATE PROCEDURE Servicos_ItensServicosVinculados_GetList_Value(IN ContratoId CHAR(36))
BEGIN
    SELECT v.Id, v.ServicoTipoNome AS Nome FROM Servicos_ItensServicosVinculados_View v
    WHERE ContratoId = '00000000-0000-0000-0000-000000000000' OR v.ContratoId = ContratoId
    ORDER BY v.ServicoTipoNome;
END //

CREATE PROCEDURE Servicos_Medicoes_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_Medicoes_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_Medicoes_Add(IN Id CHAR(36), OUT Sequencia BIGINT, IN CompetenciaDataInicial DATETIME,
    IN CompetenciaDataFinal DATETIME, IN Referencia VARCHAR(50), IN PlanoContaTipo VARCHAR(1),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ContatoId CHAR(36), IN ContratoId CHAR(36), IN Status VARCHAR(2),
    IN VencimentoData DATETIME, IN LancamentoId CHAR(36), IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36),
    IN MotivoCancelamento VARCHAR(255))
BEGIN
    INSERT INTO Servicos_Medicoes (Id, CompetenciaDataInicial, CompetenciaDataFinal, Referencia, PlanoContaTipo,
        IncluidoDataHora, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario, ContatoId, ContratoId, Status, VencimentoData,
        LancamentoId, DocumentoTipo, PlanoContaId, MotivoCancelamento)
    VALUES (Id, CompetenciaDataInicial, CompetenciaDataFinal, Referencia, PlanoContaTipo, NOW(), NOW(),
        UltimaAlteracaoUsuario, ContatoId, ContratoId, Status, VencimentoData, LancamentoId, DocumentoTipo, PlanoContaId,
        MotivoCancelamento);
    SELECT m.Sequencia INTO Sequencia FROM Servicos_Medicoes m WHERE m.Id = Id;
END //

CREATE PROCEDURE Servicos_Medicoes_Update(IN Id CHAR(36), OUT Sequencia BIGINT, IN CompetenciaDataInicial DATETIME,
    IN CompetenciaDataFinal DATETIME, IN Referencia VARCHAR(50), IN PlanoContaTipo VARCHAR(1),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ContatoId CHAR(36), IN ContratoId CHAR(36), IN Status VARCHAR(2),
    IN VencimentoData DATETIME, IN LancamentoId CHAR(36), IN DocumentoTipo CHAR(36), IN PlanoContaId CHAR(36),
    IN MotivoCancelamento VARCHAR(255))
BEGIN
    UPDATE Servicos_Medicoes m
    SET m.CompetenciaDataInicial = CompetenciaDataInicial, m.CompetenciaDataFinal = CompetenciaDataFinal,
        m.Referencia = Referencia, m.PlanoContaTipo = PlanoContaTipo, m.UltimaAlteracaoDataHora = NOW(),
        m.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario, m.ContatoId = ContatoId, m.ContratoId = ContratoId,
        m.Status = Status, m.VencimentoData = VencimentoData, m.LancamentoId = LancamentoId,
        m.DocumentoTipo = DocumentoTipo, m.PlanoContaId = PlanoContaId, m.MotivoCancelamento = MotivoCancelamento
    WHERE m.Id = Id;
    SELECT m.Sequencia INTO Sequencia FROM Servicos_Medicoes m WHERE m.Id = Id;
END //

CREATE PROCEDURE Servicos_Medicoes_Delete(IN Id CHAR(36))
BEGIN
    DELETE m FROM Servicos_Medicoes m WHERE m.Id = Id;
END //

-- The cancellation reasons already given to measurements of the status, that match the filter (a LIKE pattern).
CREATE PROCEDURE Servicos_Medicoes_GetMotivosCancelamento(IN Filter VARCHAR(255), IN Status VARCHAR(2))
BEGIN
    SELECT DISTINCT m.MotivoCancelamento FROM Servicos_Medicoes m
    WHERE m.Status = Status AND m.MotivoCancelamento <> '' AND m.MotivoCancelamento LIKE Filter
    ORDER BY m.MotivoCancelamento;
END //

CREATE PROCEDURE Servicos_ItensMedicao_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_ItensMedicao_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensMedicao_Add(IN Id CHAR(36), IN MedicaoId CHAR(36), IN Descricao VARCHAR(255),
    IN Quantidade INT, IN QuantidadeDesconto INT, IN QuantidadeTotal INT, IN ValorUnitario DECIMAL(18,2),
    IN ValorTotal DECIMAL(18,2), IN ComissaoValorUnitario DECIMAL(18,2), IN ComissaoValorTotal DECIMAL(18,2),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ItemServicoVinculadoId CHAR(36), IN ServicoNome VARCHAR(100),
    IN ServicoIdentificacaoRapida VARCHAR(50), IN ServicoVinculo VARCHAR(50), IN ServicoDesconto TINYINT(1),
    IN TipoApuracao VARCHAR(2), IN ServicoId CHAR(36), IN CentroCustoId CHAR(36))
BEGIN
    INSERT INTO Servicos_ItensMedicao (Id, MedicaoId, Descricao, Quantidade, QuantidadeDesconto, QuantidadeTotal,
        ValorUnitario, ValorTotal, ComissaoValorUnitario, ComissaoValorTotal, IncluidoDataHora, UltimaAlteracaoDataHora,
        UltimaAlteracaoUsuario, ItemServicoVinculadoId, ServicoNome, ServicoIdentificacaoRapida, ServicoVinculo,
        ServicoDesconto, TipoApuracao, ServicoId, CentroCustoId)
    VALUES (Id, MedicaoId, Descricao, Quantidade, QuantidadeDesconto, QuantidadeTotal, ValorUnitario, ValorTotal,
        ComissaoValorUnitario, ComissaoValorTotal, NOW(), NOW(), UltimaAlteracaoUsuario, ItemServicoVinculadoId,
        ServicoNome, ServicoIdentificacaoRapida, ServicoVinculo, ServicoDesconto, TipoApuracao, ServicoId, CentroCustoId);
END //

CREATE PROCEDURE Servicos_ItensMedicao_Update(IN Id CHAR(36), IN MedicaoId CHAR(36), IN Descricao VARCHAR(255),
    IN Quantidade INT, IN QuantidadeDesconto INT, IN QuantidadeTotal INT, IN ValorUnitario DECIMAL(18,2),
    IN ValorTotal DECIMAL(18,2), IN ComissaoValorUnitario DECIMAL(18,2), IN ComissaoValorTotal DECIMAL(18,2),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ItemServicoVinculadoId CHAR(36), IN ServicoNome VARCHAR(100),
    IN ServicoIdentificacaoRapida VARCHAR(50), IN ServicoVinculo VARCHAR(50), IN ServicoDesconto TINYINT(1),
    IN TipoApuracao VARCHAR(2), IN ServicoId CHAR(36), IN CentroCustoId CHAR(36))
BEGIN
    UPDATE Servicos_ItensMedicao i
    SET i.MedicaoId = MedicaoId, i.Descricao = Descricao, i.Quantidade = Quantidade,
        i.QuantidadeDesconto = QuantidadeDesconto, i.QuantidadeTotal = QuantidadeTotal, i.ValorUnitario = ValorUnitario,
        i.ValorTotal = ValorTotal, i.ComissaoValorUnitario = ComissaoValorUnitario,
        i.ComissaoValorTotal = ComissaoValorTotal, i.UltimaAlteracaoDataHora = NOW(),
        i.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario, i.ItemServicoVinculadoId = ItemServicoVinculadoId,
        i.ServicoNome = ServicoNome, i.ServicoIdentificacaoRapida = ServicoIdentificacaoRapida,
        i.ServicoVinculo = ServicoVinculo, i.ServicoDesconto = ServicoDesconto, i.TipoApuracao = TipoApuracao,
        i.ServicoId = ServicoId, i.CentroCustoId = CentroCustoId
    WHERE i.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensMedicao_Delete(IN Id CHAR(36))
BEGIN
    DELETE i FROM Servicos_ItensMedicao i WHERE i.Id = Id;
END //

-- The rows of the view that meet the filter (a WHERE condition; empty: all), in the order asked (empty: by service name).
CREATE PROCEDURE Servicos_ItensMedicao_GetList(IN Filter TEXT, IN `Order` TEXT)
BEGIN
    SET @sql = CONCAT('SELECT * FROM Servicos_ItensMedicao_View', IF(IFNULL(Filter, '') = '', '', CONCAT(' WHERE ', Filter)),
        ' ORDER BY ', IF(IFNULL(`Order`, '') = '', 'ServicoNome', `Order`));
    PREPARE consulta FROM @sql;
    EXECUTE consulta;
    DEALLOCATE PREPARE consulta;
END //

DELIMITER ;
