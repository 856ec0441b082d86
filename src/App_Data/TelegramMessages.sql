CREATE TABLE TelegramMessages (
    ChatId BIGINT,
    UserId BIGINT,
    Username NVARCHAR(100),
    Message NVARCHAR(4096),
    botname NVARCHAR(50)
);
