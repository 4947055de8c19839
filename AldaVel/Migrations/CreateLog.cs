/*
 * Creates and drops the ApiRequestLog table that DatabaseService.LogQuery writes into;
 * FluentMigrator calls Up to apply it and Down to roll it back.
 */
using FluentMigrator;

namespace AldaVel.Migrations;

[Migration(10001)]
public class CreateLog : Migration
{
    public override void Up()
    {
        // The id column is generated by the database, so LogQuery's insert omits it.
        Create
            .Table("ApiRequestLog")
            .WithColumn("id").AsInt32().NotNullable().Identity().PrimaryKey()
            .WithColumn("request").AsString(8000).Nullable()
            .WithColumn("responseTokenCount").AsInt32().NotNullable()
            .WithColumn("creativity").AsFloat().NotNullable()
            .WithColumn("response").AsString(8000).Nullable()
            .WithColumn("timeElapsed").AsInt64().NotNullable();
    }

    public override void Down()
    {
        Delete.Table("ApiRequestLog");
    }
}
