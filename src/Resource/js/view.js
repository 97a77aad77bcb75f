// The module's script for its views: each share bar that AddThisSharingTool writes (div.socials-share
// with its data-* settings) becomes a jsSocials bar in the chosen theme.
jQuery(function ($) {
    var themes = { 1: 'flat', 2: 'classic', 3: 'minima', 4: 'plain' };
    $('div.socials-share').each(function () {
        var bar = $(this), folder = String(bar.data('icon')).replace(/[^\/]*$/, '');
        var theme = folder + 'jssocials-theme-' + (themes[bar.data('style')] || 'flat') + '.css';
        if (!$('link[href="' + theme + '"]').length) $('head').append('<link rel="stylesheet" type="text/css" href="' + theme + '" />');
        bar.css('font-size', bar.data('size') + 'px').jsSocials({
            url: bar.data('url'),
            text: bar.data('title'),
            showCount: false,
            shareIn: bar.data('sharein') === 'True' ? 'popup' : 'blank',
            shares: String(bar.data('shares')).split(',')
        });
    });
});
