// Highlights the page's code blocks with highlight.js.
$(function () {
    if (window.hljs) {
        document.querySelectorAll('pre code').forEach(function (block) { hljs.highlightElement(block); });
    }
});
